/*
 * Reads new booking records from a terminal over a serial port or a TCP stream, using the
 * request/response helpers of cSessionBase: each WriteLine is followed by a wait on
 * _MRE_DataReceived, and the reply is then taken from _LastLine. Run reads the type, serial number
 * and entry pointer. It then works out which 512-character blocks of a ring of 2900 records, 22
 * characters each, lie between the caller's download pointer and the entry pointer. It fetches
 * those blocks and parses each record into a Daten_Buchung. The caller's pointer, passed by ref,
 * advances once records are parsed, bookings reach the shared list only after a completed read,
 * and the connection is closed in every case.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows;
using System.Net.Sockets;
using System.Threading;
using CodaBib;

namespace BELLEZA
{
    /// <summary>
    /// Kommunikationsstruktur mit dem Leser.
    /// </summary>
    public class ZE03Session : cSessionBase
    {
        /// <summary>
        /// Konstruktor, übergibt Parameter an Basisklasse.
        /// </summary>
        public ZE03Session(SerialPort pSP, TcpClient pTcpClient, List<Daten> pDaten, int pTimeoutMS, CancellationToken pTk)
            : base(pSP, pTcpClient, pDaten, pTimeoutMS, pTk, false)
        { }

        /// <summary>
        /// Durchführen des Auslesens des BELLEZA
        /// </summary>
        public void Run(ref string pEventPtr, string pSerienNr, bool pKeepDPtr)
        {
            // Set only after the records were parsed; the finally block adds _Daten to the shared
            // list only when this is true and bookings exist.
            bool lvGrabSuccesfull = false; // DownloadPtr wird auf die aktutelle (verarbeitete) Position gesetzt
            // Set only by the catch block; it suppresses the 'no new bookings' message when the
            // run ended in an exception, including a cancelled wait.
            bool lvIsCanceled = false;    // DownloadPtr bleibt auf der letzten gespeicherten Position, der Leser muss sich die neuen Daten wieder holen

            try
            {
                // Every cancellation check returns early, but the finally block still runs and
                // closes the connection.
                if (_CancelTk.IsCancellationRequested) return;
                //Lese Terminaltyp
                WriteLine("H", false);
                // Wait returns false on timeout, which is turned into an exception; on
                // cancellation it throws instead, and the catch below then logs nothing.
                if (!_MRE_DataReceived.Wait(_TimeoutMS, _CancelTk))
                    throw new Exception("Timeout bei 'H' Befehl");
                _Daten.TerminalTyp = _LastLine;

                // Lese Seriennr.
                if (_CancelTk.IsCancellationRequested) return;
                WriteLine("LS9F", false);
                if (!_MRE_DataReceived.Wait(_TimeoutMS, _CancelTk))
                    throw new Exception("Timeout bei SerienNr laden");
                // Stored before the comparison below, which applies only when the caller passes a
                // non-empty serial number; null or empty accepts any reader.
                _Daten.SerienNr = _LastLine;

                //Prüfen ob SerienNr mit Leserdatenbank übereinstimmt. Wenn von dieser abweicht Fehler zurückgeben.
                if (pSerienNr != null && pSerienNr != string.Empty && pSerienNr != _Daten.SerienNr)
                    throw new Exception("Leser-SerienNr stimmt nicht überein mit der hinterlegten SerienNr.");

                // Lese EintragsPointer.
                if (_CancelTk.IsCancellationRequested) return;

                WriteLine("LQ00FD", false);
                if (!_MRE_DataReceived.Wait(_TimeoutMS, _CancelTk))
                    throw new Exception("Timeout bei EntryPtr laden");
                string lvEntryPtr = _LastLine;

                // The reply holds the pointer low byte first, so the two hex pairs are swapped
                // before parsing: a reply of "0A01" becomes "010A", which is 266.
                string lvEntryPtrValue = lvEntryPtr.Substring(2, 2) + lvEntryPtr.Substring(0, 2);
                UInt16 lvEntryPtr_Int = Convert.ToUInt16(lvEntryPtrValue, 16);
                // Valid pointers index a ring of 2900 entries, 0 to 2899; anything larger aborts
                // the run.
                if (lvEntryPtr_Int >= 2900)
                    throw new Exception("EntryPtr hat ungültigen wert: " + lvEntryPtrValue);

                // Without a stored pointer, the start is set one past the entry pointer and
                // re-encoded low byte first: 266 becomes 267, "010B", stored as "0B01". Because
                // pEventPtr is a ref parameter, this value reaches the caller even if a later step
                // throws.
                if (pEventPtr == null || pEventPtr == string.Empty)
                {
                    string lvTempEntryPtr = lvEntryPtr.Substring(2, 2) + lvEntryPtr.Substring(0, 2);
                    UInt16 lvTempEntryPtrValue_Int = Convert.ToUInt16(lvTempEntryPtr, 16);
                    lvTempEntryPtrValue_Int++; // Eins, bleibende Buchung
                    lvTempEntryPtr = lvTempEntryPtrValue_Int.ToString("X4");
                    pEventPtr = lvTempEntryPtr.Substring(2, 2) + lvTempEntryPtr.Substring(0, 2);
                }

                // Lese Buchungen wenn diese vorhanden sind.
                if (_CancelTk.IsCancellationRequested) return;

                // Both pointers are compared in their raw reply form; equal strings mean nothing
                // new, so only the download-pointer write and the clock step follow.
                if (pEventPtr != lvEntryPtr)
                {
                    string lvDownloadPtrValue = pEventPtr.Substring(2, 2) + pEventPtr.Substring(0, 2);
                    string lvEntryPtrValue2 = lvEntryPtr.Substring(2, 2) + lvEntryPtr.Substring(0, 2);

                    // Versuche die EntryPtr und DownloadPtr in Integer zu verwandeln
                    UInt16 lvDownloadPtr_Int = Convert.ToUInt16(lvDownloadPtrValue, 16);
                    UInt16 lvEntryPtr_Int2 = Convert.ToUInt16(lvEntryPtrValue2, 16);
                    
                    // Lese aus bis zu diesem Index
                    List<String> lvDTRList = new List<string>();
                    List<int> lvBlockList = new List<int>();

                    // Number of records to read, wrapping around the ring when the entry pointer
                    // is behind: download 2890 and entry 10 give 10 + 2900 - 2890 = 20. With the
                    // one-past start above (267 against 266) this yields 2899, nearly the whole
                    // ring.
                    int lvToread = lvEntryPtr_Int2 - lvDownloadPtr_Int;
                    if(lvEntryPtr_Int2 < lvDownloadPtr_Int)
                        lvToread = lvEntryPtr_Int2 + 2900 - lvDownloadPtr_Int;

                    Log.AddLine_Mthd(LogLevel.Debug, _WTAI + "DownloadPtr: " + lvDownloadPtr_Int);
                    Log.AddLine_Mthd(LogLevel.Debug, _WTAI + "EntryPtr: " + lvEntryPtr_Int2);

                    // A record's block is its character offset divided by 512, truncated: record
                    // 266 starts at 266 × 22 = 5852, which is in block 11.
                    int lvFirstBlock = Convert.ToInt32(Math.Truncate((lvDownloadPtr_Int * 22.0) / 512.0));
                    // An entry pointer of 0 is treated as 2899 only for finding the last block, so
                    // the read runs to the end of the ring; lvToread was already computed with 0.
                    if (lvEntryPtr_Int2 == 0) lvEntryPtr_Int2 = 2899;
                    int lvLastBlock = Convert.ToInt32(Math.Truncate((lvEntryPtr_Int2 * 22.0) / 512.0));
                    Log.AddLine_Mthd(LogLevel.Debug, _WTAI + "FirstBlock: " + lvFirstBlock);
                    Log.AddLine_Mthd(LogLevel.Debug, _WTAI + "LastBlock: " + lvLastBlock);

                    // The last ring position (2899 × 22 = 63778) lies in block 124, so blocks run
                    // from 0 to 124. A wrapped range lists blocks from the first up to 124 and
                    // then from 0 to the last: download 2890 and entry 10 give blocks 124 and 0.
                    if (lvLastBlock < lvFirstBlock)
                    {
                        for (; lvFirstBlock < 125; lvFirstBlock++)
                            lvBlockList.Add(lvFirstBlock);
                        lvFirstBlock = 0;
                        for (; lvFirstBlock <= lvLastBlock; lvFirstBlock++)
                            lvBlockList.Add(lvFirstBlock);
                    }
                    else if (lvLastBlock == lvFirstBlock && lvDownloadPtr_Int > lvEntryPtr_Int2)
                    {
                        // Both pointers in one block with the download ahead of the entry (for
                        // example 100 and 95, both in block 4) means the range wraps through the
                        // whole ring, so blocks 4 to 124 and then 0 to 4 are read.
                        for (; lvFirstBlock < 125; lvFirstBlock++)
                            lvBlockList.Add(lvFirstBlock);
                        lvFirstBlock = 0;
                        for (; lvFirstBlock <= lvLastBlock; lvFirstBlock++)
                            lvBlockList.Add(lvFirstBlock);
                    }
                    else
                    {
                        // Plain case: consecutive blocks from the first to the last, inclusive.
                        while (lvFirstBlock <= lvLastBlock)
                        {
                            lvBlockList.Add(lvFirstBlock);
                            lvFirstBlock++;
                        }
                    }

                    StringBuilder lvDataBuilder = new StringBuilder(lvBlockList.Count * 512);
                    foreach (int lvBlockAddr in lvBlockList)
                    {
                        if (_CancelTk.IsCancellationRequested) return;

                        // Each block is requested by its number as two hex digits; the last
                        // character of every reply is dropped before the blocks are joined.
                        WriteLine("LE" + lvBlockAddr.ToString("X2"), true);
                        if (!_MRE_DataReceived.Wait(_TimeoutMS, _CancelTk))
                            throw new Exception("Timeout bei Eintraege-Block laden");

                        lvDataBuilder.Append(_LastLine.Substring(0, _LastLine.Length - 1));
                    }

                    if (_CancelTk.IsCancellationRequested) return;

                    string lvWorkBuff = lvDataBuilder.ToString();

                    // Offset of the first wanted record in the joined buffer, which assumes each
                    // block contributed exactly 512 characters: 2890 × 22 − 124 × 512 = 92.
                    int lvWorkBufferStartIndex = lvDownloadPtr_Int * 22  -  lvBlockList[0] * 512;
                    Log.AddLine_Mthd(LogLevel.Debug, _WTAI + "StartIndex: " + lvWorkBufferStartIndex);

                    for (int i = 0; i < lvToread; i++)
                    {
                        // Records are cut one after another, so after a wrap the text of block 0
                        // follows directly on the end of block 124.
                        lvDTRList.Add(lvWorkBuff.Substring(lvWorkBufferStartIndex, 22));
                        lvWorkBufferStartIndex += 22;

                    }

                    // Übertragen Rohbuchungen in de Haupt-Datenspeichervariable
                    if (_CancelTk.IsCancellationRequested) return;

                    foreach (string lvDTR in lvDTRList)
                    {
                        if (_CancelTk.IsCancellationRequested) return;
                        
                        try
                        {
                            // Records made only of F characters are skipped as empty slots.
                            if (lvDTR == "FFFFFFFFFFFFFFFFFFFFFF")
                                continue;

                            Log.AddLine_Mthd(LogLevel.Debug, _WTAI + "Verarbeite Buchung: " + lvDTR);

                            // Fields are read as decimal digit pairs: minute at 10, hour at 12,
                            // day at 14, month at 16 and a two-digit year at 18 (plus 2000). The
                            // first 10 characters form the transponder number and the last two the
                            // booking type.
                            int lvHour = Convert.ToInt32(lvDTR.Substring(12,2));
                            // Hours of 40 or more are reduced by 40, so "47" yields 7.
                            if (lvHour >= 40) { lvHour -= 40; }

                            DateTime lvDate = new DateTime(2000 + Convert.ToInt32(lvDTR.Substring(18,2)), Convert.ToInt32(lvDTR.Substring(16,2)),
                                Convert.ToInt32(lvDTR.Substring(14,2)), lvHour, Convert.ToInt32(lvDTR.Substring(10,2)), 0);

                            if (_CancelTk.IsCancellationRequested) return;
                            _Daten.Buchungen.Add(new Daten_Buchung(lvDTR.Substring(0, 10), lvDate, lvDTR.Substring(20,2)));
                        }
                        catch (Exception ex)
                        {
                            // A record that fails to parse or gives an invalid date is logged and
                            // skipped; the remaining records are still processed.
                            Log.AddLine_Err_Mthd(_WTAI + "Buchung Verarbeitungsfehler: " + lvDTR + ": " + ex.Message);
                        }
                    }

                    // The caller's pointer advances to the entry pointer only after every record
                    // was handled.
                    pEventPtr = lvEntryPtr;
                    lvGrabSuccesfull = true;   // Buchungen wurden auch empfangen.
                }

                // Download Pointer schreiben. Damit wird der Leser angewiesen, dass die Daten erfolgreich vorliegen.
                if (!pKeepDPtr)
                {
                    if (_CancelTk.IsCancellationRequested) return;

                    // Skipped when the caller asks to keep the pointer. A timeout here throws
                    // after lvGrabSuccesfull was already set, so the parsed bookings are still
                    // kept by the finally block.
                    WriteLine("CD87", false);
                    if (!_MRE_DataReceived.Wait(_TimeoutMS, _CancelTk))
                        throw new Exception("Timeout bei DownloadPtr setzen");
                }

                // Hole Lesezeit und setze Zeit auf Rechnerzeit, falls Zeitdifferenz im SekRange ist.
                if (_CancelTk.IsCancellationRequested) return;
                // Runs last, and only when every earlier step succeeded.
                SetDateTimeNow();

            }
            catch (Exception ex)
            {
                lvIsCanceled = true;
                if (!_CancelTk.IsCancellationRequested)
                    Log.AddLine_Err_Mthd(_WTAI + ex.Message);
            }
            finally
            {
                if (_Daten.Buchungen.Count > 0 && lvGrabSuccesfull)
                {
                    _Daten.Wann = DateTime.Now;
                    // _Daten goes into the list shared with the caller; it stays out when no
                    // record was parsed or the read did not finish.
                    _DatenList.Add(_Daten);

                    Log.AddLine_Mthd(LogLevel.Overview, _WTAI + _Daten.Buchungen.Count.ToString() + " neue Buchungen ausgelesen.");
                }
                else
                {
                    if (!lvIsCanceled)
                    {
                        Log.AddLine_Mthd(LogLevel.Overview, _WTAI + "Keine neuen Buchungen vorhanden.");
                    }
                }

                if (_SP != null)
                {
                    try
                    {
                        // The ending flag is set before Close, so it is already true while the
                        // port shuts down.
                        _Seriell_Ending = true;
                        _SP.Close();
                    }
                    catch (Exception ex)
                    {
                        Log.AddLine_Err_Mthd(_WTAI + "COM Close: " + ex.Message);
                    }
                }
                else if (_TcpClient != null)
                {
                    try
                    {
                        _TCP_Ending = true;

                        // Send Close-Byte-sequence
                        byte[] b = Encoding.ASCII.GetBytes("CX9B");
                        // The ASCII bytes are written before the stream is closed; the client
                        // itself is closed in the inner finally even if the write fails.
                        _TCP_NWS.Write(b, 0, b.Length);
                        _TCP_NWS.Close();
                    }
                    catch (Exception ex)
                    {
                        Log.AddLine_Err_Mthd(_WTAI + "Tcp Close: " + ex.Message);
                    }
                    finally
                    {
                        _TcpClient.Close();
                    }
                }
            }

        }
    }
}
