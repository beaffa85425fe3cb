// Stand-in for the BELLEZA datalogger as DataloggerSession reads it over a serial line: it holds the
// terminals it has collected from, each a serial number (20 characters), the time of its last
// contact and its bookings (22 characters each), and forgets the bookings on ClearTF.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Terminals
{
    public class Datalogger : Geraet
    {
        public class Terminal
        {
            public string SerienNr;
            public DateTime Wann;
            public List<string> Buchungen = new List<string>();
        }

        public List<Terminal> Terminals = new List<Terminal>();

        protected override string Antwort(string pBefehl)
        {
            if (pBefehl == "H") return "DL10";
            if (pBefehl == "LoadAll")
                return string.Concat(Terminals.Select(t => t.SerienNr + t.Wann.ToString("mmHHddMMyy") + t.Buchungen.Count.ToString("X4") + "0"));
            if (pBefehl.StartsWith("LoadBT")) return string.Concat(Terminals[Convert.ToInt32(pBefehl.Substring(6), 16)].Buchungen);
            if (pBefehl == "ClearTF")
            {
                Terminals.ForEach(t => t.Buchungen.Clear());
                return ACK;
            }
            if (pBefehl.StartsWith("SetDaT")) return ACK;
            return null;
        }
    }
}
