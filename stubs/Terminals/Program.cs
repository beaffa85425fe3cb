// Start of the ZE03 terminal stand-in for the running program (`dotnet run --project stubs/Terminals`):
// a ZE03Terminal on 127.0.0.1 port 10001, where pgOV reads a terminal of Typ Ethernet. Each line typed,
// "TRANSPONDERNR 00" (Kommen) or "TRANSPONDERNR 80" (Gehen), is booked at the current time; an empty
// line or the end of input stops it.
using System;

namespace Terminals
{
    public static class Program
    {
        public static void Main()
        {
            using (ZE03Terminal lvT = new ZE03Terminal())
            {
                lvT.StarteTcp(10001);
                Console.WriteLine("ZE03-Terminal auf 127.0.0.1:" + lvT.Port + ". Buchung: TRANSPONDERNR 00 (Kommen) oder 80 (Gehen); leere Zeile beendet.");
                string lvZeile;
                while (!string.IsNullOrEmpty(lvZeile = Console.ReadLine()))
                {
                    string[] lvTeile = lvZeile.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    lvT.Bucht(lvTeile[0], DateTime.Now, lvTeile[1]);
                }
            }
        }
    }
}
