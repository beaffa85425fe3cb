using System;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using BELLEZA;

namespace CodaBib
{
    /// <summary>
    /// Log der Übersicht: schreibt Zeilen mit Uhrzeit in die RichTextBox LogRTB.
    /// Die Box liegt in einem object-Feld; nur WriteLine/Invoke kennen WPF-Typen.
    /// </summary>
    public static class Log
    {
        private static object _LogRTB;

        /// <summary>
        /// Zeilen unter diesem Level werden nicht angezeigt
        /// </summary>
        public static LogLevel Level = LogLevel.Debug;

        public static RichTextBox LogRTB
        {
            get { return (RichTextBox)_LogRTB; }
            set { _LogRTB = value; }
        }

        /// <summary>
        /// Zeile hinzufügen (nur aus dem UI-Thread)
        /// </summary>
        public static void AddLine(LogLevel pLevel, string pText)
        {
            // Lines below Level are dropped before the time is formatted; before a box is set,
            // every line is dropped.
            if (_LogRTB == null || pLevel < Level) return;
            WriteLine(pLevel, DateTime.Now.ToString("HH:mm:ss") + " " + pText);
        }

        /// <summary>
        /// Zeile hinzufügen (aus jedem Thread)
        /// </summary>
        public static void AddLine_Mthd(LogLevel pLevel, string pText)
        {
            if (_LogRTB == null || pLevel < Level) return;
            // The time stamp is taken on the calling thread, so it shows when the call was made,
            // not when the line appears.
            Invoke(pLevel, DateTime.Now.ToString("HH:mm:ss") + " " + pText);
        }

        /// <summary>
        /// Fehlerzeile (rot) hinzufügen (aus jedem Thread)
        /// </summary>
        public static void AddLine_Err_Mthd(string pText)
        {
            AddLine_Mthd(LogLevel.Error, pText);
        }

        private static void Invoke(LogLevel pLevel, string pLine)
        {
            // BeginInvoke queues the write and returns at once; lines queued from one thread keep
            // their order.
            LogRTB.Dispatcher.BeginInvoke(new Action(() => WriteLine(pLevel, pLine)));
        }

        private static void WriteLine(LogLevel pLevel, string pLine)
        {
            // Margin 0 removes the default paragraph spacing, so the lines stand without gaps
            // between them.
            Paragraph lvPar = new Paragraph(new Run(pLine)) { Margin = new System.Windows.Thickness(0) };
            if (pLevel == LogLevel.Error)
                lvPar.Foreground = Brushes.Red;
            LogRTB.Document.Blocks.Add(lvPar);
            LogRTB.ScrollToEnd();
        }
    }
}
