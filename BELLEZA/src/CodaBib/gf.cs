using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;

namespace CodaBib
{
    /// <summary>
    /// Allgemeine Funktionen der CodaBib
    /// </summary>
    public static class gf
    {
        /// <summary>
        /// Version der laufenden Anwendung (z.B. "1.0.0.0")
        /// </summary>
        public static string AssemblyVersion
        {
            // This is the version of the assembly that contains gf, not of the entry assembly.
            get { return typeof(gf).Assembly.GetName().Version.ToString(); }
        }

        /// <summary>
        /// Text des [Description]-Attributs eines Enum-Werts, sonst sein Name
        /// </summary>
        public static string GetDescription(Enum pValue)
        {
            // A value with no single member name, such as a flag combination or an unnamed number,
            // finds no field, so its ToString text is returned.
            FieldInfo lvFI = pValue.GetType().GetField(pValue.ToString());
            DescriptionAttribute lvDA = lvFI == null ? null : lvFI.GetCustomAttribute<DescriptionAttribute>();
            return lvDA != null ? lvDA.Description : pValue.ToString();
        }

        public static void SaveSerObj(string pFile, object pObj)
        {
            // Errors are shown but not rethrown, so the caller cannot tell that the save failed.
            SaveSerObj(pFile, pObj, true, false);
        }

        /// <summary>
        /// Serialisiert ein Objekt in eine Datei (BinaryFormatter)
        /// </summary>
        /// <param name="pShowExc">Fehler anzeigen</param>
        /// <param name="pThrowExc">Fehler weiterwerfen</param>
        public static void SaveSerObj(string pFile, object pObj, bool pShowExc, bool pThrowExc)
        {
            try
            {
                // FileMode.Create empties an existing file first; if Serialize fails, the old
                // content is already lost.
                using (FileStream lvFS = new FileStream(pFile, FileMode.Create, FileAccess.Write))
                {
                    new BinaryFormatter().Serialize(lvFS, pObj);
                }
            }
            catch (Exception ex)
            {
                if (pShowExc)
                    BELLEZA.gf.ShowExc(ex);
                // A bare throw keeps the original stack trace.
                if (pThrowExc)
                    throw;
            }
        }

        /// <summary>
        /// Liest ein mit SaveSerObj gespeichertes Objekt
        /// </summary>
        public static object LoadSerObj(string pFile)
        {
            // Unlike SaveSerObj, this has no catch: a missing file or unreadable content throws to
            // the caller.
            using (FileStream lvFS = new FileStream(pFile, FileMode.Open, FileAccess.Read))
            {
                return new BinaryFormatter().Deserialize(lvFS);
            }
        }
    }
}
