/*
 * Helpers shared by the windows: MinToHHmm formats a signed minute count as hours and minutes, and
 * the ShowExc overloads show an exception's message and stack trace in an error box, with an
 * optional title and leading text.
 */
using System;
using System.Windows;

namespace BELLEZA
{
    public static class gf
    {
        /// <summary>
        /// Schnelles umrechnen von einer Minutenzahl in ein "hh:mm"-Text-Format
        /// </summary>
        /// <param name="pMin">Minuten</param>
        /// <returns></returns>
        public static string MinToHHmm(int pMin)
        {
            TimeSpan lvTS = new TimeSpan(0, pMin, 0);

            string lvVZ = string.Empty;
            int lvMin = lvTS.Minutes;
            // TotalHours is truncated toward zero and keeps its sign, so -90 minutes gives hours
            // -1 and Minutes -30.
            int lvStd = (int)Math.Truncate(lvTS.TotalHours);
            // Negative minutes are shown without a sign, and only when hours is 0 does the sign
            // need the "-" prefix, so -90 gives "-1:30" and -30 gives "-0:30".
            if (lvMin < 0)
            {
                lvMin *= -1;
                if (lvStd == 0)
                    lvVZ = "-";
            }

            return string.Format("{0}{1}:{2:00}",
                lvVZ, lvStd, lvMin);
        }

        public static void ShowExc(Exception pExc)
        {
            // From a non-UI thread the call is re-run on the UI thread via Invoke, which blocks
            // the caller until the box is closed.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new Action(() => { ShowExc(pExc); }));
                return;
            }

            MessageBox.Show(pExc.Message + Environment.NewLine + Environment.NewLine + pExc.StackTrace, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void ShowExc(Exception pExc, string pTitle)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new Action(() => { ShowExc(pExc, pTitle); }));
                return;
            }

            MessageBox.Show(pExc.Message + Environment.NewLine + Environment.NewLine + pExc.StackTrace, pTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void ShowExc(Exception pExc, string pTitle, string pTextPrefix)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new Action(() => { ShowExc(pExc, pTitle, pTextPrefix); }));
                return;
            }

            MessageBox.Show(pTextPrefix + Environment.NewLine + Environment.NewLine + pExc.Message + Environment.NewLine + Environment.NewLine + pExc.StackTrace, pTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
