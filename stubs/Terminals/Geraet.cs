// Stand-in for what the ZE03 terminal and the BELLEZA datalogger share: the line to the PC, either
// TCP on 127.0.0.1 or a pseudo-terminal whose slave device the PC opens as its serial port, and the
// framing the sessions (cSessionBase) use: a command is STX + text (+ CRC) + EOT, a reply
// STX + text + CRC + EOT. A command it doesn't know stays unanswered; an unframed CX ends the line.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Terminals
{
    public abstract class Geraet : IDisposable
    {
        protected const string ACK = "\x06";
        private TcpListener _Listener;
        private Stream _Stream;

        public int Port { get; private set; }
        public string PortName { get; private set; }

        [DllImport("libc")] private static extern int posix_openpt(int flags);
        [DllImport("libc")] private static extern int grantpt(int fd);
        [DllImport("libc")] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);

        /// <summary>Eine Buchung, wie Terminal und Datalogger sie speichern (22 Zeichen).</summary>
        public static string Buchung(string pTransponderNr, DateTime pWann, string pArt)
        {
            return pTransponderNr + pWann.ToString("mmHHddMMyy") + pArt;
        }

        private static string CRC(string pText)
        {
            return (pText.Sum(c => (int)c) & 0xFF).ToString("X2");
        }

        public void StarteTcp(int pPort)
        {
            _Listener = new TcpListener(IPAddress.Loopback, pPort);
            _Listener.Start();
            Port = ((IPEndPoint)_Listener.LocalEndpoint).Port;
            Starte(() => _Listener.AcceptTcpClient().GetStream());
        }

        public void StarteSeriell()
        {
            int lvMaster = posix_openpt(0x102); // O_RDWR | O_NOCTTY
            grantpt(lvMaster);
            unlockpt(lvMaster);
            PortName = Marshal.PtrToStringAnsi(ptsname(lvMaster));
            Starte(() => new FileStream(new SafeFileHandle((IntPtr)lvMaster, true), FileAccess.ReadWrite, 1));
        }

        private void Starte(Func<Stream> pOeffne)
        {
            Thread lvT = new Thread(() =>
            {
                try
                {
                    do
                    {
                        _Stream = pOeffne();
                        Bediene();
                    }
                    while (_Listener != null); // TCP: die nächste Verbindung
                }
                catch (Exception) { } // Leitung geschlossen
            });
            lvT.IsBackground = true;
            lvT.Start();
        }

        private void Bediene()
        {
            StringBuilder lvText = null; // null: außerhalb eines Rahmens
            string lvLose = "";
            int b;
            while ((b = _Stream.ReadByte()) >= 0)
            {
                char c = (char)b;
                if (c == '\x02')
                    lvText = new StringBuilder();
                else if (lvText == null)
                {
                    lvLose += c;
                    if (lvLose.EndsWith("CX")) break;
                }
                else if (c != '\x04')
                    lvText.Append(c);
                else
                {
                    string lvB = lvText.ToString();
                    lvText = null;
                    if (lvB.Length > 2 && CRC(lvB.Substring(0, lvB.Length - 2)) == lvB.Substring(lvB.Length - 2))
                        lvB = lvB.Substring(0, lvB.Length - 2);
                    string lvA = Antwort(lvB);
                    if (lvA == null) continue;
                    byte[] lvBuff = Encoding.ASCII.GetBytes('\x02' + lvA + CRC(lvA) + '\x04');
                    _Stream.Write(lvBuff, 0, lvBuff.Length);
                }
            }
            _Stream.Dispose();
        }

        /// <summary>Die Antwort auf einen Befehl (ohne Rahmen und CRC); null: keine.</summary>
        protected abstract string Antwort(string pBefehl);

        public void Dispose()
        {
            _Listener?.Stop();
            _Stream?.Dispose();
        }
    }
}
