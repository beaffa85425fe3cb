/*
 * Provides the shared request/reply channel for talking to a datalogger or terminal over a serial
 * port or a TCP connection. WriteLine frames outgoing commands as STX, text, an optional
 * two-character checksum from CRC, and EOT. Incoming frames are collected by SP_DataReceived or
 * Tcp_Receive on their own threads and stored in _LastLine with the framing stripped. Two events
 * pair each command with one reply: WriteLine resets _MRE_DataReceived and sets _MRE_LLHandled,
 * then the receiver waits on _MRE_LLHandled, stores the line, resets it and sets
 * _MRE_DataReceived. The caller waits on _MRE_DataReceived before reading _LastLine, so a derived
 * session must send a command before waiting for each answer.
 */
using CodaBib;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace BELLEZA
{
    /// <summary>
    /// Basisklasse für Seriellen Datenaustasusch mit Datalogger und Port-Terminal
    /// </summary>
    public class cSessionBase
    {
        /// <summary>
        /// These are the framing control characters. STX opens a frame, EOT closes it, ACK inside a
        /// reply marks success, and on TCP a frame starting with SOH is not taken as a reply.
        /// </summary>
        public const char STX = (char)0x02, SOH = (char)0x01, EOT = (char)0x04, ACK = (char)0x06;
        private const char NAK = (char)0x15;
        protected SerialPort _SP;
        protected TcpClient _TcpClient;
        protected bool _IsDataLogger;

        #region Serielle Variablen

        protected string _WTAI = String.Empty;
        protected CancellationToken _CancelTk;
        protected int _TimeoutMS;
        /// <summary>
        /// Set by a receiver once _LastLine holds a new reply. WriteLine resets it before each
        /// send, so a wait only sees the answer to that command.
        /// </summary>
        protected ManualResetEventSlim _MRE_DataReceived = new ManualResetEventSlim(false);
        /// <summary>
        /// Starts set so the first reply can be stored. A receiver resets it after storing, so a
        /// further reply blocks until the next WriteLine sets it again.
        /// </summary>
        protected ManualResetEventSlim _MRE_LLHandled = new ManualResetEventSlim(true);
        protected string _LastLine;
        protected List<Daten> _DatenList;
        /// <summary>
        /// In this class only its COM_IP is filled, with the port name or the remote IP.
        /// </summary>
        protected Daten _Daten = new Daten();
        /// <summary>
        /// Set by the owner before closing the port so the serial receive handler stops reading.
        /// </summary>
        protected bool _Seriell_Ending;

        #endregion

        #region Ethernet Variablen
        private AsyncCallback _TCP_ACB;
        protected NetworkStream _TCP_NWS;
        /// <summary>
        /// Receive buffer for one read. A frame may span several reads, which are joined in
        /// _TCP_MS.
        /// </summary>
        protected byte[] _TCP_Buff = new byte[2048];
        protected bool _TCP_Ending;
        private MemoryStream _TCP_MS = new MemoryStream();
        private string _TCP_IP;
        /// <summary>
        /// Number of bytes collected in _TCP_MS for the current frame; it is reset after each
        /// frame.
        /// </summary>
        private int _TCP_BytesRead = 0;
        #endregion

        /// <summary>
        /// Only one transport is set up: the serial port if one is given, otherwise the TCP client.
        /// With neither, only the fields are stored.
        /// </summary>
        public cSessionBase(SerialPort pSP, TcpClient pTcpClient, List<Daten> pDaten, int pTimeoutMS, CancellationToken pTk, bool pIsDataLogger)
        {
            _TimeoutMS = pTimeoutMS;
            _CancelTk = pTk;
            _DatenList = pDaten;
            _SP = pSP;
            _TcpClient = pTcpClient;
            _IsDataLogger = pIsDataLogger;

            if (_SP != null)
            {
                #region Serielle Parameter

                #region Event aufrufen bei EOT
                // With EOT as NewLine, ReadLine in SP_DataReceived returns one frame up to, but
                // without, the EOT.
                _SP.NewLine = EOT.ToString();
                _SP.DataReceived += new SerialDataReceivedEventHandler(SP_DataReceived);
                #endregion

                _Daten.COM_IP = _SP.PortName;

                if (pIsDataLogger)
                {
                    _WTAI = "Datalogger, " + _SP.PortName + ": ";
                    Log.AddLine_Mthd(LogLevel.Overview, "Verbunden mit Datalogger, Port: " + _SP.PortName);
                }
                else
                {
                    _WTAI = "Serielles Terminal, " + _SP.PortName + ": ";
                    Log.AddLine_Mthd(LogLevel.Overview, "Verbunden mit Seriellem Terminal, Port: " + _SP.PortName);
                }

                #endregion
            }
            else if (_TcpClient != null)
            {
                #region Ethernet Parameter

                // The remote endpoint is read here, so the client must already be connected.
                _TCP_IP = ((IPEndPoint)_TcpClient.Client.RemoteEndPoint).Address.ToString();
                _Daten.COM_IP = _TCP_IP;
                _WTAI = "Ethernet Terminal, " + _TCP_IP + ": ";
                Log.AddLine_Mthd(LogLevel.Overview, "Verbunden mit Ethernet Terminal, IP: " + _TCP_IP);

                // First Receive
                _TCP_ACB = new AsyncCallback(Tcp_Receive);
                _TCP_NWS = _TcpClient.GetStream();
                // The first asynchronous read is started here, and Tcp_Receive starts each one
                // after it.
                _TCP_NWS.BeginRead(_TCP_Buff, 0, _TCP_Buff.Length, _TCP_ACB, null);

                #endregion
            }
        }

        #region Seriell

        /// <summary>
        /// Runs on the port's event thread and drains every buffered frame. Lines shorter than 3
        /// characters or not starting with STX are dropped.
        /// </summary>
        private void SP_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if (!_Seriell_Ending && !_CancelTk.IsCancellationRequested)
            {
                try
                {
                    do
                    {
                        if (_CancelTk.IsCancellationRequested) return;

                        string line = _SP.ReadLine();

                        if (_CancelTk.IsCancellationRequested) return;

                        if (line.Length >= 3 && line[0] == STX)
                        {
                            _MRE_LLHandled.Wait(_CancelTk);// Falls ein anderer Thread noch nicht verarbeitet hat (sollte nie vorkommen, aber man weiss ja nie ^^")

                            if (_CancelTk.IsCancellationRequested) return;

                            Log.AddLine_Mthd(LogLevel.Debug, _WTAI + "Empfange: " + line.Substring(1, line.Length - 1));

                            // Drops STX and the last two characters, so STX+"DL12AB" gives "DL12";
                            // the checksum is not verified.
                            _LastLine = line.Substring(1, line.Length - 3); //ohne STX,ETX(lets ignore CRC)
                            // Reset before Set, so the caller wakes up with the slot already
                            // marked as taken.
                            _MRE_LLHandled.Reset();
                            _MRE_DataReceived.Set(); // Neue Nachricht(WriteLine/ReadLine)mit Nutzer-Thread verbinden 
                        }
                    }
                    while (_SP.BytesToRead > 0);
                }
                catch (Exception ex)
                {
                    // Errors raised during closing or cancellation are not logged.
                    if (!_CancelTk.IsCancellationRequested && !_Seriell_Ending)
                        Log.AddLine_Err_Mthd(_WTAI + ex.Message);
                }
            }
        }
        #endregion

        #region Ethernet
        /// <summary>
        /// Callback of BeginRead. It appends each chunk to _TCP_MS and treats the collected bytes
        /// as one frame when a chunk ends with EOT.
        /// </summary>
        private void Tcp_Receive(IAsyncResult iar)
        {
            if (!_TCP_Ending && !_CancelTk.IsCancellationRequested)
            {
                try
                {
                    int Bytes2Move;
                    Bytes2Move = _TCP_NWS.EndRead(iar);

                    if (Bytes2Move > 0)
                    {
                        Log.AddLine_Mthd(LogLevel.Debug, _WTAI + "Empfange: " + Encoding.ASCII.GetString(_TCP_Buff, 0, Bytes2Move));

                        _TCP_MS.Write(_TCP_Buff, 0, Bytes2Move); // Stream wird beantwortet, wenn mit EOT abgeschlossen
                        _TCP_BytesRead += Bytes2Move;

                        // A frame is taken as complete when the read that just arrived ends with
                        // EOT.
                        if (_TCP_Buff[Bytes2Move - 1] == EOT)
                        {
                            byte[] Msg_Buff = new byte[_TCP_BytesRead];
                            _TCP_MS.Seek(0, SeekOrigin.Begin);
                            _TCP_MS.Read(Msg_Buff, 0, _TCP_BytesRead);

                            if (_CancelTk.IsCancellationRequested) return;

                            // A frame needs at least STX, two checksum bytes and EOT; anything
                            // shorter is discarded.
                            if (Msg_Buff.Length < 4)
                            {
                                Log.AddLine_Err_Mthd(_WTAI + "Unvollständige Nachricht empfangen, wird verworfen");
                            }
                            else if (Msg_Buff[0] != SOH) // <SOH>A: Buchung vom Terminal
                            {
                                _MRE_LLHandled.Wait(_CancelTk);// Falls ein anderer Thread noch nicht verarbeitet hat (sollte nie vorkommen, aber man weiss ja nie ^^")

                                if (_CancelTk.IsCancellationRequested) return;

                                // Drops the first byte and the last three (two checksum bytes and
                                // EOT), so a 9-byte frame yields 5 characters.
                                _LastLine = Encoding.ASCII.GetString(Msg_Buff, 1, Msg_Buff.Length - 4); //ohne STX,ETX(lets ignore CRC)
                                _MRE_LLHandled.Reset();
                                _MRE_DataReceived.Set(); // Neue Nachricht(WriteLine/ReadLine)mit Nutzer-Thread verbinden 
                            }
                            else
                            {
                                Log.AddLine_Err_Mthd(_WTAI + "Terminal sendet Buchung (<SOH>A), bitte Betriebsmodus ändern!");
                            }

                            // A fresh stream starts the next frame whichever branch handled this
                            // one.
                            _TCP_MS.Dispose();
                            _TCP_MS = new MemoryStream();
                            _TCP_BytesRead = 0;
                        }
                    }

                    // EndRead returns 0 when the peer has closed the connection, and then no
                    // further read is started.
                    if (_CancelTk.IsCancellationRequested || Bytes2Move == 0) return; // 0 Bytes: Terminal hat die Verbindung geschlossen
                    _TCP_NWS.BeginRead(_TCP_Buff, 0, _TCP_Buff.Length, _TCP_ACB, null); //Next receive

                }
                catch (Exception ex)
                {
                    if (!_TCP_Ending && !_CancelTk.IsCancellationRequested)
                        Log.AddLine_Err_Mthd(_WTAI + ex.Message);
                }
            }
        }

        #endregion

        /// <summary>
        /// Stellt Datum und Uhrzeit des Geräts auf die aktuelle Systemzeit.
        /// </summary>
        protected void SetDateTimeNow()
        {
            StringBuilder cmd = new StringBuilder(30);
            DateTime now = DateTime.Now; // einmal lesen, damit alle Felder denselben Zeitpunkt zeigen

            // The datalogger command has no seconds field, while the terminal command "SU" starts
            // with seconds. Both continue with minute, hour, weekday, day, month and two-digit
            // year, each as two digits.
            if (_IsDataLogger)
            {
                cmd.Append("SetDaT");
            }
            else
            {
                cmd.Append("SU");
                cmd.Append(now.Second.ToString("00"));
            }

            cmd.Append(now.Minute.ToString("00"));
            cmd.Append(now.Hour.ToString("00"));

            // DayOfWeek counts Sunday as 0, so the device receives Sunday as "01" and Saturday as
            // "07".
            int dayOfWeek = (int)now.DayOfWeek + 1;
            cmd.Append(dayOfWeek.ToString("00"));
            cmd.Append(now.Day.ToString("00"));
            cmd.Append(now.Month.ToString("00"));
            cmd.Append(now.ToString("yy"));

            if (_CancelTk.IsCancellationRequested) return;

            // Sent with a checksum. A timeout or a reply without ACK throws to the caller's catch.
            WriteLine(cmd.ToString(), true);
            if (!_MRE_DataReceived.Wait(_TimeoutMS, _CancelTk)) throw new Exception("Timeout bei SetDateTimeNow");

            if (!_LastLine.Contains(ACK)) throw new Exception("SetDateTimeNow fehlgeschlagen");
        }

        /// <summary>
        /// Sendet die Daten, eingefasst in STX und EOT, an das Terminal.
        /// </summary>
        /// <param name="pData">Bef. an Terminal</param>
        /// <param name="pAppendCRC">CRC anhängen</param>
        protected void WriteLine(string pData, bool pAppendCRC)
        {
            byte[] buff;

            // With a checksum the frame is STX, data, two checksum characters and EOT, so "AB"
            // becomes STX "AB" "83" EOT, 6 bytes.
            if (pAppendCRC)
            {
                buff = new byte[4 + pData.Length];
                Array.Copy(Encoding.ASCII.GetBytes(CRC(pData)), 0, buff, buff.Length - 3, 2);
            }
            else
            {
                buff = new byte[2 + pData.Length];
            }

            buff[0] = (byte)STX;
            // pData must be ASCII so that its byte count equals its character count.
            Array.Copy(Encoding.ASCII.GetBytes(pData), 0, buff, 1, pData.Length);
            buff[buff.Length - 1] = (byte)EOT;

            // On cancel nothing is sent and the events are left unchanged.
            if (_CancelTk.IsCancellationRequested) return;

            // Reset before sending so that a reply arriving at once is not lost. Setting
            // _MRE_LLHandled lets the receiver store that reply.
            _MRE_DataReceived.Reset();
            _MRE_LLHandled.Set();
            Log.AddLine_Mthd(LogLevel.Debug, _WTAI + "Sende: " + Encoding.ASCII.GetString(buff));

            if (_SP != null)
            {
                _SP.Write(buff, 0, buff.Length);
            }
            else if (_TcpClient != null)
            {
                _TCP_NWS.Write(buff, 0, buff.Length);
            }
        }

        /// <summary>
        /// Erzeugt die CRC für den übergebenen Datenstring.
        /// </summary>
        public static string CRC(string pData)
        {
            // Sums the character codes, keeps the low byte and formats it as two uppercase hex
            // digits: "AB" gives 65+66=131, then 0x83, then "83".
            int i = 0;
            for (int l = 0; l < pData.Length; l++)
            {
                i += Convert.ToInt32(pData[l]);
            }
            i = i & 0xFF;

            return i.ToString("X2");
        }
    }

}
