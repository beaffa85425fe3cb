// Stand-in for the ZE03 terminal as ZE03Session (SessionClass.cs) reads it over TCP port 10001 or a
// serial line: a memory of 2900 entries of 22 characters (empty: 22 x 'F'), read in blocks of 512
// characters (the last block holds the 312 that remain), an entry pointer (the next slot to write,
// wrapping at 2900), a terminal type and a serial number.
using System;
using System.Collections.Generic;

namespace Terminals
{
    public class ZE03Terminal : Geraet
    {
        private const int Eintraege = 2900;
        private char[] _Speicher = new string('F', Eintraege * 22).ToCharArray();
        public string TerminalTyp = "ZE03";
        public string SerienNr = "0000123456";
        public int EntryPtr;
        public List<string> Befehle = new List<string>();

        public void Bucht(string pTransponderNr, DateTime pWann, string pArt)
        {
            Buchung(pTransponderNr, pWann, pArt).CopyTo(0, _Speicher, EntryPtr * 22, 22);
            EntryPtr = (EntryPtr + 1) % Eintraege;
        }

        protected override string Antwort(string pBefehl)
        {
            Befehle.Add(pBefehl);
            if (pBefehl == "H") return TerminalTyp;
            if (pBefehl == "LS") return SerienNr;
            if (pBefehl == "LQ00")
            {
                string lvPtr = EntryPtr.ToString("X4");
                return lvPtr.Substring(2) + lvPtr.Substring(0, 2); // Low-Byte zuerst
            }
            if (pBefehl.StartsWith("LE"))
            {
                int lvAb = Convert.ToInt32(pBefehl.Substring(2), 16) * 512;
                return new string(_Speicher, lvAb, Math.Min(512, _Speicher.Length - lvAb)) + "0";
            }
            if (pBefehl == "CD" || pBefehl.StartsWith("SU")) return ACK;
            return null;
        }
    }
}
