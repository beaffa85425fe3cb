/*
 * Tests reading bookings from ZE03Terminal and Datalogger objects, which the tests fill with
 * bookings and start on a serial port or on TCP. A ZE03Session or DataloggerSession then talks to
 * them and appends one Daten per terminal to a list passed in by the test. For ZE03, the event
 * pointer passed by ref carries the read position from one session to the next, so repeated calls
 * to Lese must run in order. Assertions compare the bookings as text and check the commands the
 * terminal recorded in Befehle.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using BELLEZA;
using CodaBib;
using Terminals;
using Xunit;

namespace BELLEZA.Tests
{
    /// <summary>
    /// Das Auslesen von ZE03-Terminal und Datalogger, wie pgOV.GrabSeriellEthernetTask die Sessions aufruft.
    /// </summary>
    public class GrabTests
    {
        /// <summary>
        /// Base time of all bookings; offsets of 5 minutes, 9 or 10 hours and one day give the
        /// other times.
        /// </summary>
        private static readonly DateTime T = new DateTime(2026, 3, 2, 7, 45, 0);

        /// <summary>
        /// Opens the serial port at 57600 baud when the terminal has a PortName, otherwise a TCP
        /// connection to loopback on its Port, then runs one ZE03Session and returns what it
        /// collected. The token source cancels after 15000 ms and so bounds the whole run. The
        /// finally disposes whichever connection was opened, even when Run throws. pEventPtr is
        /// passed on by ref, so the caller sees the pointer the session leaves.
        /// </summary>
        private static List<Daten> Lese(ZE03Terminal pT, ref string pEventPtr, string pSerienNr, bool pKeepDPtr)
        {
            List<Daten> lvDatenList = new List<Daten>();
            SerialPort lvSP = null;
            TcpClient lvTcpClient = null;
            using (CancellationTokenSource lvCTS = new CancellationTokenSource(15000))
            {
                try
                {
                    if (pT.PortName != null)
                    {
                        lvSP = new SerialPort(pT.PortName, 57600);
                        lvSP.Open();
                    }
                    else
                    {
                        lvTcpClient = new TcpClient();
                        lvTcpClient.Connect("127.0.0.1", pT.Port);
                    }
                    new ZE03Session(lvSP, lvTcpClient, lvDatenList, 3000, lvCTS.Token).Run(ref pEventPtr, pSerienNr, pKeepDPtr);
                }
                finally
                {
                    lvSP?.Dispose();
                    lvTcpClient?.Dispose();
                }
            }
            return lvDatenList;
        }

        private static string Text(Daten pD)
        {
            // Joins all bookings of one Daten as transponder, yyMMdd HH:mm and booking type,
            // separated by semicolons; callers pick the single Daten first.
            return string.Join(";", pD.Buchungen.Select(b => b.TransponderNr + " " + b.BuchungsDatum.ToString("yyMMdd HH:mm") + " " + b.BuchungsArt));
        }

        /// <summary>
        /// Books transponder 0001234567 at 07:45 with type 00, 0007654321 at 07:50 with 00, and
        /// 0001234567 at 16:45 with 80; pEntryPtr sets where the terminal starts storing them.
        /// </summary>
        private static ZE03Terminal Terminal(bool pSeriell, int pEntryPtr = 0)
        {
            ZE03Terminal lvT = new ZE03Terminal { SerienNr = "0000123456", EntryPtr = pEntryPtr };
            if (pSeriell) lvT.StarteSeriell(); else lvT.StarteTcp(0);
            lvT.Bucht("0001234567", T, "00");
            lvT.Bucht("0007654321", T.AddMinutes(5), "00");
            lvT.Bucht("0001234567", T.AddHours(9), "80");
            return lvT;
        }

        /// <summary>
        /// Expected Text of the three bookings from Terminal, in the order they were booked.
        /// </summary>
        private const string Drei = "0001234567 260302 07:45 00;0007654321 260302 07:50 00;0001234567 260302 16:45 80";

        [Fact]
        public void Tcp_ErsteLesungAlleBuchungen_DanachNurDieNeuen()
        {
            using (ZE03Terminal lvT = Terminal(false))
            {
                // A null pointer makes the first read return all three bookings and leave the
                // pointer at 0300. The next read, with that pointer and the now known serial
                // number, returns only the two new bookings and moves the pointer to 0500. A third
                // read finds nothing and leaves the pointer unchanged.
                string lvEventPtr = null;
                Daten lvD = Lese(lvT, ref lvEventPtr, null, false).Single();
                Assert.Equal(Drei, Text(lvD));
                Assert.Equal("0300", lvEventPtr);
                Assert.Equal(new[] { "ZE03", "0000123456" }, new[] { lvD.TerminalTyp, lvD.SerienNr });
                // Without KeepDPtr the session sends CD to the terminal.
                Assert.Contains("CD", lvT.Befehle);

                lvT.Bucht("0007654321", T.AddHours(10), "80");
                lvT.Bucht("0001234567", T.AddDays(1), "00");
                Assert.Equal("0007654321 260302 17:45 80;0001234567 260303 07:45 00", Text(Lese(lvT, ref lvEventPtr, lvD.SerienNr, false).Single()));
                Assert.Equal("0500", lvEventPtr);

                Assert.Empty(Lese(lvT, ref lvEventPtr, lvD.SerienNr, false));
                Assert.Equal("0500", lvEventPtr);
            }
        }

        [Fact]
        public void Tcp_UeberDasSpeicherendeHinweg()
        {
            using (ZE03Terminal lvT = Terminal(false, 2898)) // Einträge 2898, 2899, 0
            {
                string lvEventPtr = "520B"; // 2898
                // Reading must run through the last two entries and on across the end of memory
                // into entry 0, return the bookings in that order, and leave the pointer at 0100.
                Assert.Equal(Drei, Text(Lese(lvT, ref lvEventPtr, null, false).Single()));
                Assert.Equal("0100", lvEventPtr);
            }
        }

        [Fact]
        public void Tcp_KeepDPtr_SendetKeinCD()
        {
            using (ZE03Terminal lvT = Terminal(false))
            {
                string lvEventPtr = null;
                // With KeepDPtr true the session still reads all three bookings and moves the
                // pointer, but it sends no CD and at least one command starting with SU.
                Assert.Equal(Drei, Text(Lese(lvT, ref lvEventPtr, null, true).Single()));
                Assert.Equal("0300", lvEventPtr);
                Assert.DoesNotContain("CD", lvT.Befehle);
                Assert.Contains(lvT.Befehle, b => b.StartsWith("SU"));
            }
        }

        [Fact]
        public void Tcp_AndereSerienNr_FehlerUndNichtsGelesen()
        {
            using (ZE03Terminal lvT = Terminal(false))
            {
                string lvEventPtr = "0100";
                // When the given serial number differs from the terminal's, the session stops
                // after the commands H and LS, adds no Daten and leaves the pointer as it was
                // passed.
                Assert.Empty(Lese(lvT, ref lvEventPtr, "0000999999", false));
                Assert.Equal("0100", lvEventPtr);
                Assert.Equal(new[] { "H", "LS" }, lvT.Befehle);
            }
        }

        [Fact]
        public void Tcp_TerminalSchliesstVerbindung_NichtsGelesen()
        {
            TcpListener lvL = new TcpListener(System.Net.IPAddress.Loopback, 0);
            lvL.Start();
            using (TcpClient lvTcpClient = new TcpClient("127.0.0.1", ((System.Net.IPEndPoint)lvL.LocalEndpoint).Port))
            {
                lvL.AcceptTcpClient().Close(); // liest danach 0 Bytes
                lvL.Stop();
                List<Daten> lvDatenList = new List<Daten>();
                string lvEventPtr = "0100";
                // Run must come back without throwing, with an empty list and the pointer
                // unchanged, once the stream ends.
                new ZE03Session(null, lvTcpClient, lvDatenList, 500, CancellationToken.None).Run(ref lvEventPtr, null, false);
                Assert.Empty(lvDatenList);
                Assert.Equal("0100", lvEventPtr);
            }
        }

        [Fact]
        public void Tcp_VerbindungAbgebrochen_ClientTrotzdemGeschlossen()
        {
            TcpListener lvL = new TcpListener(System.Net.IPAddress.Loopback, 0);
            lvL.Start();
            using (TcpClient lvTcpClient = new TcpClient("127.0.0.1", ((System.Net.IPEndPoint)lvL.LocalEndpoint).Port))
            {
                Socket lvS = lvL.AcceptSocket();
                lvL.Stop();
                ZE03Session lvZES = new ZE03Session(null, lvTcpClient, new List<Daten>(), 500, CancellationToken.None);
                // The peer runs on its own thread, so Run can send its first command while the
                // peer waits in Receive.
                new Thread(() =>
                {
                    lvS.Receive(new byte[64]); // 'H' Befehl, dann bricht die Verbindung ab (RST)
                    lvS.LingerState = new LingerOption(true, 0);
                    lvS.Close();
                }).Start();
                string lvEventPtr = "0100";
                lvZES.Run(ref lvEventPtr, null, false);
                // TcpClient.Client is null only after the client has been closed, so the session
                // must close the connection it was given even when the peer resets it.
                Assert.Null(lvTcpClient.Client);
            }
        }

        [Fact]
        public void Seriell_ErsteLesung()
        {
            using (ZE03Terminal lvT = Terminal(true))
            {
                string lvEventPtr = null;
                // Same first read as over TCP, this time through the serial port the terminal
                // opened.
                Assert.Equal(Drei, Text(Lese(lvT, ref lvEventPtr, null, false).Single()));
                Assert.Equal("0300", lvEventPtr);
            }
        }

        [Fact]
        public void Datalogger_BuchungenJeTerminal_DanachGeloescht()
        {
            using (Datalogger lvDL = new Datalogger())
            {
                for (int i = 0; i < 3; i++)
                    lvDL.Terminals.Add(new Datalogger.Terminal { SerienNr = "SN" + i.ToString().PadLeft(18, '0'), Wann = T.AddDays(i) });
                lvDL.Terminals[0].Buchungen.Add(Geraet.Buchung("0001234567", T, "00"));
                lvDL.Terminals[2].Buchungen.Add(Geraet.Buchung("0007654321", T.AddMinutes(5), "00"));
                lvDL.Terminals[2].Buchungen.Add(Geraet.Buchung("0001234567", T.AddHours(9), "80"));
                // Terminal 1 gets no bookings, so only terminals 0 and 2 are expected in the
                // result.
                lvDL.StarteSeriell();

                List<Daten> lvDatenList = new List<Daten>();
                using (CancellationTokenSource lvCTS = new CancellationTokenSource(15000))
                using (SerialPort lvSP = new SerialPort(lvDL.PortName, 57600))
                {
                    lvSP.Open();
                    new DataloggerSession(lvSP, lvDatenList, 3000, lvCTS.Token).Run();
                }

                // Results follow terminal order and carry each terminal's Wann. Afterwards every
                // terminal in the logger has an empty booking list, so the session removed what it
                // read.
                Assert.Equal(new[] { "SN000000000000000000", "SN000000000000000002" }, lvDatenList.Select(d => d.SerienNr));
                Assert.Equal(new[] { T, T.AddDays(2) }, lvDatenList.Select(d => d.Wann));
                Assert.Equal("0001234567 260302 07:45 00", Text(lvDatenList[0]));
                Assert.Equal("0007654321 260302 07:50 00;0001234567 260302 16:45 80", Text(lvDatenList[1]));
                Assert.All(lvDL.Terminals, t => Assert.Empty(t.Buchungen));
            }
        }

        /// <summary>Ein Datalogger, dessen erstes Terminal eine ungültige Minute meldet.</summary>
        private class DataloggerFalscheZeit : Datalogger
        {
            /// <summary>
            /// Replaces the two characters at offset 20 of the LoadAll answer with 99 and passes
            /// every other answer unchanged.
            /// </summary>
            protected override string Antwort(string pBefehl)
            {
                string lvA = base.Antwort(pBefehl);
                return pBefehl == "LoadAll" ? lvA.Substring(0, 20) + "99" + lvA.Substring(22) : lvA;
            }
        }

        [Fact]
        public void Datalogger_TerminalMitFalscherZeit_BuchungenTrotzdemGelesen()
        {
            using (Datalogger lvDL = new DataloggerFalscheZeit())
            {
                lvDL.Terminals.Add(new Datalogger.Terminal { SerienNr = "SN000000000000000000", Wann = T });
                lvDL.Terminals[0].Buchungen.Add(Geraet.Buchung("0001234567", T, "00"));
                lvDL.StarteSeriell();

                List<Daten> lvDatenList = new List<Daten>();
                using (SerialPort lvSP = new SerialPort(lvDL.PortName, 57600))
                {
                    lvSP.Open();
                    new DataloggerSession(lvSP, lvDatenList, 3000, CancellationToken.None).Run();
                }

                // Despite the invalid minute, the one booking is still read with its own time of
                // 07:45.
                Assert.Equal("0001234567 260302 07:45 00", Text(lvDatenList.Single()));
            }
        }
    }
}
