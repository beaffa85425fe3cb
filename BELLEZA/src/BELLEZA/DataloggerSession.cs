/*
 * Reads all stored bookings from a serial datalogger and adds them to the shared Daten list passed
 * in by the caller. Run drives a fixed command sequence over the base class's request/reply
 * channel: a handshake, a LoadAll listing of terminals, one LoadBT request per listed terminal
 * with bookings, a ClearT that clears the logger, and then setting the logger clock. Each command
 * is sent with WriteLine, and its answer is read from _LastLine once _MRE_DataReceived fires, so
 * every step waits for its reply before the next is sent. Closing the serial port is attempted in
 * every case, and a summary is logged unless the run was cancelled before the clear succeeded.
 */
using CodaBib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace BELLEZA
{
    /// <summary>
    /// Session bound to a serial port only. The base constructor receives no TcpClient and the
    /// datalogger flag, which selects the SetDaT clock command and the "Datalogger" log prefix.
    /// </summary>
    public class DataloggerSession : cSessionBase
    {
        public DataloggerSession(System.IO.Ports.SerialPort pSP, List<Daten> pDaten, int pTimeoutMS, CancellationToken pTk)
            : base(pSP, null, pDaten, pTimeoutMS, pTk, true)
        {
        }

        public void Run()
        {
            // The counters feed only the closing summary. terminalCount counts terminals whose
            // LoadBT reply was long enough to parse, even if every booking in it failed.
            int bookingCount = 0;
            int terminalCount = 0;
            // Set only after the logger acknowledged ClearT, so the summary is still logged when a
            // cancel arrives after the clear.
            bool success = false;

            try
            {
                #region Daten abrufen

                // Cancellation is checked before each step and leaves silently; the finally block
                // still closes the port.
                if (_CancelTk.IsCancellationRequested) return;

                //Handshake
                WriteLine("H48", false);
                if (!_MRE_DataReceived.Wait(_TimeoutMS, _CancelTk)) throw new Exception("Timeout bei 'H' Befehl");
                if (!_LastLine.StartsWith("DL")) throw new Exception("Ungültige 'H'-Antwort: " + _LastLine);

                if (_CancelTk.IsCancellationRequested) return;

                //Abruf
                WriteLine("LoadAll", true);
                // The LoadAll reply is a run of 35-character terminal records, parsed below from
                // _LastLine.
                if (!_MRE_DataReceived.Wait(_TimeoutMS, _CancelTk)) throw new Exception("Timeout bei 'LoadAll' Befehl");

                if (_CancelTk.IsCancellationRequested) return;

                #region Erzeugen der Daten_Terminal-Liste

                // Each record holds the serial number in characters 0-19, then minute, hour, day,
                // month and two-digit year in pairs (20-29), then the booking count in hex
                // (30-33). Its last character must be '0' for the terminal to be read.
                string LL = _LastLine;

                // A reply of 30 characters or less is treated as listing no terminals.
                if (LL.Length > 30)
                {
                    // Integer division drops a trailing partial record; for example, a
                    // 72-character reply yields 2 records and 2 ignored characters.
                    int DevicesCount = LL.Length / 35;
                    int StrPos = 0;
                    for (int i = 0; i < DevicesCount; i++, StrPos += 35)
                    {
                        string sDevice = LL.Substring(StrPos, 35);

                        if (sDevice.EndsWith("0"))
                        {
                            // The count is hex, so "001A" gives 26. Terminals reporting 0 are
                            // skipped without a LoadBT request.
                            int bookCount = Convert.ToInt32(sDevice.Substring(30, 4), 16);

                            if (bookCount != 0)
                            {
                                #region Terminal

                                Daten Device = new Daten();
                                Device.SerienNr = sDevice.Substring(0, 20);
                                // A malformed timestamp only leaves Wann at its default value. The
                                // error is logged, and the bookings are still fetched.
                                try
                                {
                                    Device.Wann = new DateTime(
                                        2000 + Convert.ToInt32(sDevice.Substring(28, 2)),
                                        Convert.ToInt32(sDevice.Substring(26, 2)),
                                        Convert.ToInt32(sDevice.Substring(24, 2)),
                                        Convert.ToInt32(sDevice.Substring(22, 2)),
                                        Convert.ToInt32(sDevice.Substring(20, 2)),
                                        0);
                                }
                                catch (Exception ex)
                                {
                                    Log.AddLine_Err_Mthd(_WTAI + "Terminal " + i.ToString() + " (" + Device.SerienNr + ") Verarbeitungsfehler: " + sDevice + ": " + Environment.NewLine + ex.Message + Environment.NewLine + "Die Buchungen dieses Terminals werden trotzdem abgerufen");
                                }

                                Device.COM_IP = "BELLEZA Datalogger";

                                if (_CancelTk.IsCancellationRequested) return;

                                #region Buchungen abrufen

                                // The terminal index is sent in uppercase hex, so index 10 becomes
                                // "LoadBTA". This wait uses a fixed 10 s instead of _TimeoutMS.
                                WriteLine("LoadBT" + i.ToString("X1"), true);
                                if (!_MRE_DataReceived.Wait(10000, _CancelTk)) throw new Exception("Timeout bei 'LoadBT' Befehl");

                                if (_CancelTk.IsCancellationRequested) return;

                                string LL2 = _LastLine;

                                // A reply of 20 characters or less counts as no bookings for this
                                // terminal.
                                if (LL2.Length > 20)
                                {
                                    terminalCount++;

                                    // Each booking is 22 characters: 0-9 is an identifier kept as
                                    // text, then minute, hour, day, month and year in pairs
                                    // (10-19), and 20-21 is a two-character code passed through
                                    // unchanged.
                                    int BookingsCount = LL2.Length / 22;
                                    int StrPos2 = 0;
                                    for (int j = 0; j < BookingsCount; j++)
                                    {
                                        string sBookings = LL2.Substring(StrPos2, 22);

                                        // A booking that fails to parse is logged and skipped, and
                                        // the rest of this terminal's bookings are still read.
                                        try
                                        {
                                            int hour = Convert.ToInt32(sBookings.Substring(12, 2));

                                            // Hour values of 40 or more are reduced by 40, so "47"
                                            // becomes 7 and "07" stays 7.
                                            if (hour >= 40)
                                                hour -= 40;

                                            DateTime dT = new DateTime(
                                                2000 + Convert.ToInt32(sBookings.Substring(18, 2)),
                                                Convert.ToInt32(sBookings.Substring(16, 2)),
                                                Convert.ToInt32(sBookings.Substring(14, 2)),
                                                hour,
                                                Convert.ToInt32(sBookings.Substring(10, 2)),
                                                0
                                                );

                                            Device.Buchungen.Add(
                                                new Daten_Buchung(
                                                    sBookings.Substring(0, 10),
                                                    dT,
                                                    sBookings.Substring(20, 2)
                                                ));

                                            bookingCount++;
                                        }
                                        catch (Exception ex)
                                        {
                                            Log.AddLine_Err_Mthd(_WTAI + "Buchung Verarbeitungsfehler: " + sBookings + ": " + ex.Message);
                                        }

                                        // The offset advances outside the try, so a failed booking
                                        // does not shift the ones after it.
                                        StrPos2 += 22;
                                    }
                                }

                                if (_CancelTk.IsCancellationRequested) return;

                                // A terminal is added to the shared list only if at least one of
                                // its bookings parsed.
                                if (Device.Buchungen.Count > 0)
                                {
                                    _DatenList.Add(Device);
                                }

                                #endregion

                                #endregion
                            }
                        }
                    }
                }

                #endregion

                // The clear is sent only after every listed terminal was read, so a failure
                // earlier in the run leaves the logger's records in place.
                if (_CancelTk.IsCancellationRequested) return;

                //Ergebnis löschen
                WriteLine("ClearTF81", false);
                if (!_MRE_DataReceived.Wait(_TimeoutMS, _CancelTk)) throw new Exception("Timeout bei 'ClearT' Befehl");

                // Any reply without ACK aborts here, before success is set.
                if (!_LastLine.Contains(ACK)) throw new Exception("Fehler bei 'ClearT' Befehl: " + _LastLine);

                success = true;

                // Setting the clock runs after success is set, so a failure here is logged but the
                // bookings still count as fetched.
                if (_CancelTk.IsCancellationRequested) return;

                //Datum stellen, da letzte Verbindung sehr lange her sein kann
                SetDateTimeNow();

                #endregion
            }
            catch (Exception ex)
            {
                // A cancelled wait throws as well, so errors are logged only when no cancellation
                // was requested.
                if (!_CancelTk.IsCancellationRequested)
                    Log.AddLine_Err_Mthd(_WTAI + ex.Message);
            }
            finally
            {
                #region Close Serial Port

                try
                {
                    // Set before Close so the DataReceived handler stops reading and does not log
                    // errors from the closing port.
                    _Seriell_Ending = true;
                    _SP.Close();
                }
                catch (Exception ex)
                {
                    Log.AddLine_Err_Mthd(_WTAI + "COM Close: " + ex.Message);
                }

                #endregion

                // After a cancel, the summary is skipped unless the logger had already
                // acknowledged the clear.
                if (!_CancelTk.IsCancellationRequested || success)
                {
                    #region Log ausgabe abschließend

                    if (bookingCount > 0)
                    {
                        Log.AddLine_Mthd(LogLevel.Overview, _WTAI + bookingCount.ToString() + " Buchungen, in " + terminalCount.ToString() + " Terminals");
                    }
                    else
                    {
                        Log.AddLine_Mthd(LogLevel.Overview, _WTAI + "Keine neuen Buchungen vorhanden.");
                    }

                    #endregion
                }
            }
        }
    }
}
