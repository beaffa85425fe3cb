using System;
using System.Collections.Generic;

namespace CodaBib
{
    /// <summary>
    /// Ausgelesene Daten eines Terminals (auch vom GSM-Dienst per WCF gesendet)
    /// </summary>
    [Serializable]
    public class Daten
    {
        public string COM_IP { get; set; }
        public string TerminalTyp { get; set; }
        public string SerienNr { get; set; }
        public DateTime Wann { get; set; }
        /// <summary>
        /// A new instance starts with an empty list rather than null.
        /// </summary>
        public List<Daten_Buchung> Buchungen { get; set; } = new List<Daten_Buchung>();
    }

    /// <summary>
    /// Eine Buchung eines Terminals
    /// </summary>
    [Serializable]
    public class Daten_Buchung
    {
        /// <summary>
        /// All three values are required when creating a booking.
        /// </summary>
        public Daten_Buchung(string pTransponderNr, DateTime pBuchungsDatum, string pBuchungsArt)
        {
            TransponderNr = pTransponderNr;
            BuchungsDatum = pBuchungsDatum;
            BuchungsArt = pBuchungsArt;
        }

        public string TransponderNr { get; set; }
        public DateTime BuchungsDatum { get; set; }
        /// <summary>
        /// The booking type is held here as text, while dsProt stores BuchungsArt as a byte.
        /// </summary>
        public string BuchungsArt { get; set; }
    }

    /// <summary>
    /// Lizenz (Licence.dat): welche Funktionen freigeschaltet sind
    /// </summary>
    [Serializable]
    public class License
    {
        /// <summary>
        /// Whether the GSM function is enabled.
        /// </summary>
        public bool GSM;
    }
}
