using System;
using System.IO;

namespace BELLEZA
{
    /// <summary>
    /// Globale Konstanten
    /// </summary>
    public static class gc
    {
        /// <summary>
        /// Url welche nach der aktuellen Versionsnummer gefragt wird
        /// </summary>
        public const string VersionURL = @"http://www.lanmerex.de/belleza/version.txt";
        /// <summary>
        /// Welches Verzeichnis enthält die exe und alle weiteren Dateien der Anwendung
        /// </summary>
        public static readonly string StartupDir;
        /// <summary>
        /// Wo können die Backups / Download abgelegt werden (Unterordner "Backup")
        /// </summary>
        public static readonly string BackupDir;
        /// <summary>
        /// Wo liegt die Datei mit den Stammdaten
        /// </summary>
        public static readonly string StammdatenDat;
        /// <summary>
        /// Wo liegt die Datei mit den Protokolldaten
        /// </summary>
        public static readonly string ProtDat;
        /// <summary>
        /// Wo liegt die Lizenz-Datei
        /// </summary>
        public static readonly string LicenceDat;

        /// <summary>
        /// Runs on the first access to gc, so Application.Current must already exist by then. A
        /// failure here surfaces as a TypeInitializationException on every later access.
        /// </summary>
        static gc()
        {
            string lvAppli = System.Windows.Application.Current.GetType().Assembly.Location;
            StartupDir = Path.GetDirectoryName(lvAppli);

            // The trailing backslash lets the names below be appended by concatenation. For
            // example, "C:\App" becomes "C:\App\", and StammdatenDat becomes
            // "C:\App\Stammdaten.dat".
            if (!StartupDir.EndsWith("\\"))
                StartupDir += "\\";

            BackupDir = StartupDir + "Backup\\";

            StammdatenDat = StartupDir + "Stammdaten.dat";
            ProtDat = StartupDir + "Prot.dat";
            LicenceDat = StartupDir + "Licence.dat";
        }
    }
}
