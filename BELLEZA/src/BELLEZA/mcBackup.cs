using System;

namespace BELLEZA
{
    /// <summary>
    /// Klasse welche die Serialisierung für die Backup-Funktion managed
    /// </summary>
    [Serializable]
    public class cBackup
    {
        /// <summary>
        /// Both byte arrays travel together in one serialized backup object.
        /// </summary>
        public byte[] Stammdaten;
        public byte[] Prot;
    }
}
