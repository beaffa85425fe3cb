/*
 * Shows the active terminals in a grid and runs booking downloads in background tasks, either from
 * serial, Ethernet and datalogger terminals or from a GSM data-exchange service over WCF. Each
 * start button starts a task, and a second press while it runs cancels it through the shared _CTS.
 * A continuation calls AfterGrabTask, which clears the task fields and restores the UI; worker
 * code reaches controls only through Dispatcher.Invoke. VerarbeiteBuchungen turns downloaded Daten
 * into rows of gv.Prot.tblEvents, matched to employees by transponder and date, and the data sets
 * are then saved to file.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CodaBib;
using System.Data;

namespace BELLEZA
{
    public partial class pgOV : Page
    {

        public pgOV()
        {
            InitializeComponent();

            // From here on, Log writes into this page's rich text box.
            Log.LogRTB = richTextBox1;                                               // Log-Object bekommt Objekt zum ausgeben der Log-Daten.

            Log.AddLine(LogLevel.Overview, "Anwendung gestartet.");                          // Log-Eintrag

            // The level is stored as a byte in the first options row and used both as the combo
            // index and as the LogLevel value, so the combo items follow the enum order.
            cmbLogLevel.SelectedIndex = (byte) gv.Stammdaten.tblOptions.Rows[0]["LogLevel"]; // Alten LogLevel aus Options-Tabelle der Stammdaten laden
            Log.Level = (LogLevel)cmbLogLevel.SelectedIndex;                                 // Wert auf das Log-Object laden

            _DV.AllowDelete = false;                                                         // Kein löschen der  Terminals in der Detail-Ansicht
            _DV.AllowEdit = false;                                                           // Kein ändern der Terminals
            _DV.AllowNew = false;                                                            // Kein hinzufügen von Terminals
            _DV.RowFilter = "Activ = 'True'";                                                // Nur aktive Terminals anzeigen

            dataGrid1.ItemsSource = _DV;                                                     // Quelle des Grids festlegen
        }



        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// One token source shared by both grab buttons; each start replaces it.
        /// </summary>
        CancellationTokenSource _CTS;

        /// <summary>
        /// Each field holds the running grab's continuation task, or null when none runs.
        /// </summary>
        Task _SeriellEthernetGrabTask;
        Task _GSMGrabTask;

        /// <summary>
        /// Field initializers run before the constructor body, so this view already exists when the
        /// constructor sets its filter and read-only flags.
        /// </summary>
        DataView _DV = new DataView(gv.Stammdaten.tblTerminals);

        /// <summary>
        /// ID des Terminals, das gerade ausgelesen wird (wird im Grid hervorgehoben).
        /// </summary>
        int _GrabID;

        /// <summary>
        /// Buchungen vom Leser laden
        /// </summary>
        private void btnGrabSeriellEthernet_Click(object sender, RoutedEventArgs e)
        {
            // The field holds the continuation task, so it stays non-null until AfterGrabTask
            // clears it; a click while it is set cancels instead of starting.
            if (_SeriellEthernetGrabTask == null)
            {
                _CTS = new CancellationTokenSource();

                // ContinueWith runs AfterGrabTask whether the grab finished, failed or was
                // cancelled.
                _SeriellEthernetGrabTask = Task.Factory.StartNew(() => GrabSeriellEthernetTask(_CTS.Token), _CTS.Token)
                                            .ContinueWith(ot => { AfterGrabTask(); });

                // Umschalten in visual state für download aktiv
                VisualStateManager.GoToElementState(grid, GrabSE.Name, true); // Sw-Rel 1.0.5.5
                // Navigation stays blocked until AfterGrabTask enables it again.
                gv.NavPossible = false;
            }
            else
            {
                // Cancelling only signals the token; the task stops at its next check, and the
                // continuation then resets the state.
                if (!_CTS.IsCancellationRequested)
                    _CTS.Cancel();

                // Umschalten auf Übertragung abbreche
                VisualStateManager.GoToElementState(grid, GrabsDisabled.Name, true);
            }
        }

        /// <summary>
        /// Buchungen vom GSM-Server laden
        /// </summary>
        private void btnGrabGSM_Click(object sender, RoutedEventArgs e)
        {
            // The same start/cancel toggle as the serial/Ethernet button, using the same _CTS
            // field.
            if (_GSMGrabTask == null)
            {
                _CTS = new CancellationTokenSource();

                _GSMGrabTask = Task.Factory.StartNew(() => GrabGSMTask(_CTS.Token), _CTS.Token)
                                            .ContinueWith(ot => { AfterGrabTask(); });

                // Umschalten in visual state für download aktiv
                VisualStateManager.GoToElementState(grid, GrabGSM.Name, true); // Sw-Rel 1.0.5.5
                gv.NavPossible = false;
            }
            else
            {
                if (!_CTS.IsCancellationRequested)
                    _CTS.Cancel();

                // Umschalten auf Übertragung abbreche
                VisualStateManager.GoToElementState(grid, GrabsDisabled.Name, true);
            }
        }

        /// <summary>
        /// Diese Prozedur wird nach dem abschliessen des Tasks aufgerufen.
        /// 
        /// </summary>
        private void AfterGrabTask()
        {
            // Called on a worker thread, so fields and visual state are reset through the
            // dispatcher; both task fields are cleared whichever task ended.
            Dispatcher.Invoke(new Action(() =>
            {
                _SeriellEthernetGrabTask = null;
                _GSMGrabTask = null;

                // Umschalten aus visual state für download aktiv
                VisualStateManager.GoToElementState(grid, Normal.Name, true);

                gv.NavPossible = true;
            }));
        }

        private void btnLogClr_Click(object sender, RoutedEventArgs e)
        {
            richTextBox1.Document.Blocks.Clear();
            // An empty paragraph is added back so the document is not left without blocks.
            richTextBox1.Document.Blocks.Add(new System.Windows.Documents.Paragraph());
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void GrabSeriellEthernetTask(CancellationToken pCT)
        {
            Thread.CurrentThread.Name = "GrabSeriellEthernetTask";
            
            // Event-Objekt ewig warten (im Prinzip für Timeout gedacht)
            ManualResetEventSlim lvMRE = new ManualResetEventSlim(false);

            // ProgressBar auf Aktiv-Mode schalten
            Dispatcher.Invoke(new Action(() => { progressBar1.IsIndeterminate = true; }));

            // Allokieren Daten-Liste für die gespeicherten Daten
            List<Daten> lvDatenList = new List<Daten>();
            try
            {
                // Terminals come from the filtered view, so only active ones are visited; the
                // per-terminal try lets one failing terminal be logged while the loop goes on.
                foreach (DataRowView drv in _DV)
                {
                    try
                    {
                        if (pCT.IsCancellationRequested) return;

                        dsStammdaten.tblTerminalsRow lvTR = drv.Row as dsStammdaten.tblTerminalsRow;
                        if (!lvTR.Activ) continue;

                        // Rows with errors or unsaved changes are skipped. The pointer and serial
                        // writes below call AcceptChanges, so downloaded rows stay Unchanged for
                        // the next run.
                        if (lvTR.HasErrors || lvTR.RowState != DataRowState.Unchanged) continue;

                        //Markiere Terminals Row als "grabing-Active"
                        _GrabID = lvTR.ID;
                        // Refreshing the grid regenerates its rows, so dataGrid1_LoadingRow
                        // colours the row with this ID.
                        Dispatcher.Invoke(new Action(() => { dataGrid1.Items.Refresh(); }));

                        SerialPort lvSP = null;                                             // lvSP wird die serielle Schnittstelle
                        TcpClient lvTcpClient = null;                                       // lvTcpClient wird die IP-Verbindung

                        //Serielle Verbindung herstellen
                        if (lvTR.Typ == (byte)eTermTypes.Seriell || lvTR.Typ == (byte)eTermTypes.Datalogger)
                        {
                            // Serial and datalogger terminals use COM_IP as the port name, at
                            // 57600 baud.
                            lvSP = new SerialPort(lvTR.COM_IP, 57600);                          // lvSP wird die serielle Schnittstelle
                            lvSP.Open();
                        }
                        else if (lvTR.Typ == (byte)eTermTypes.Ethernet)
                        {
                            //TCP Verbindung herstellen
                            lvTcpClient = new TcpClient();
                            // Connect runs in its own task so it can be given a 3000 ms limit on
                            // port 10001; on timeout the terminal is logged as failed and the loop
                            // continues.
                            Task lvT = Task.Factory.StartNew(() => lvTcpClient.Connect(lvTR.COM_IP, 10001), pCT);
                            if (!lvT.Wait(3000, pCT))
                            {
                                lvTcpClient = null;
                                throw new Exception("Timeout beim Verbinden mit: " + lvTR.COM_IP);
                            }
                        }
                        else
                            continue;

                        // A cancel during connecting closes whatever was opened and ends the whole
                        // run; the outer finally still saves the data.
                        if (pCT.IsCancellationRequested)
                        {
                            try
                            {
                                if (lvSP != null)
                                {
                                    if (lvSP.IsOpen)
                                        lvSP.Close();
                                }
                                else
                                {
                                    if (lvTcpClient != null)
                                    {
                                        if (lvTcpClient.Connected)
                                        {
                                            lvTcpClient.GetStream().Close();
                                            lvTcpClient.Close();
                                        }
                                    }
                                }
                            }
                            catch { }
                            return;
                        }

                        //Schnittstelle geöffnet
                        string lvEventPtr = lvTR.IsEventPtrNull() ? null : lvTR.EventPtr;       // Selektieren EventPtr aus der Datenbank
                        // Kept so the code below can detect whether the session moved the pointer.
                        string lvOriginalEV = lvEventPtr;

                        string lvSerienNr = lvTR.IsSerienNrNull() ? null : lvTR.SerienNr;       // Selektieren SerienNr aus Datenbank

                        if (lvTR.Typ == (byte)eTermTypes.Seriell || lvTR.Typ == (byte)eTermTypes.Ethernet)
                        {
                            // Session aufbauen, Buchungen laden.
                            ZE03Session lvZES = new ZE03Session(lvSP, lvTcpClient, lvDatenList, 3000, pCT);
                            // The session gets a 3000 ms reply timeout. lvEventPtr is captured by
                            // the lambda, so the ref update inside Run is visible here once Wait
                            // returns.
                            var x = Task.Factory.StartNew(() => lvZES.Run(ref lvEventPtr, lvSerienNr, lvTR.KeepDPtr), pCT);
                            x.Wait();

                        }
                        else if (lvTR.Typ == (byte)eTermTypes.Datalogger)
                        {
                            // Datalogger sessions take no pointer, so lvEventPtr never changes for
                            // them.
                            DataloggerSession lvDLS = new DataloggerSession(lvSP, lvDatenList, 3000, pCT);
                            var x = Task.Factory.StartNew(() => lvDLS.Run(), pCT);
                            x.Wait();
                        }
                        

                        //Eventuell neu geschriebenen EventPtr und SerienNr in Datenbank speichern
                        bool lvUpdAcceptChg = false; // Wenn der EventPtr erstmals gesetzt wird, auf doppelte Buchungen prüfen


                        //FirstEventErkennung.
                        if (lvOriginalEV != lvEventPtr)
                        {
                            // A pointer that was null before turns on the duplicate check in
                            // VerarbeiteBuchungen for this download; later downloads skip the
                            // check.
                            if (lvTR.IsEventPtrNull())
                                lvUpdAcceptChg = true;

                            lvTR.EventPtr = lvEventPtr;
                            lvTR.AcceptChanges();

                           
                        }

                        if (lvDatenList.Count > 0)
                        {
                            lvTR.LastDownload = DateTime.Now;
                            lvTR.AcceptChanges();

                            if (lvDatenList.Count > 0)
                            {
                                int lvAB = 0;
                                foreach (Daten lvD in lvDatenList)
                                {
                                    // A serial number that differs from the stored one is written
                                    // to the terminal row.
                                    if (lvSerienNr != lvD.SerienNr)
                                    {
                                        lvTR.SerienNr = lvD.SerienNr;
                                        lvTR.AcceptChanges();
                                    }

                                    // lvAB counts bookings across all Daten of this terminal; the
                                    // list is cleared afterwards so the next terminal starts
                                    // empty.
                                    VerarbeiteBuchungen(lvD,lvTR.ID, ref lvAB, lvUpdAcceptChg);
                                }

                                lvDatenList.Clear();
                            }
                        }

                        // The event is never set, so this is a 100 ms pause between terminals; on
                        // cancel it throws OperationCanceledException, which ends the run.
                        lvMRE.Wait(100, pCT);
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                    catch (Exception ex)
                    {
                        Log.AddLine_Err_Mthd(ex.Message);
                    }
                    finally
                    {
                        // Cleared for every terminal, including skipped and failed ones, so no row
                        // stays highlighted.
                        _GrabID = 0;
                        //Aktualisiere grid f. visuellen effekt, es wird nicht mehr geladen
                        Dispatcher.Invoke(new Action(() => { dataGrid1.Items.Refresh(); }));
                    }
                }
            }
            finally
            {
                // Daten speichern
                try
                {
                    // Protocol and master data are saved once after all terminals, also after a
                    // cancel or an early return.
                    gv.Prot.AcceptChanges();
                    CodaBib.gf.SaveSerObj(gc.ProtDat, gv.Prot, false, true);
                    CodaBib.gf.SaveSerObj(gc.StammdatenDat, gv.Stammdaten, false, true);
                }
                catch (Exception ex)
                {
                    Log.AddLine_Err_Mthd(ex.Message);
                }

                // ProgressBar auf normal-Mode schalten
                Dispatcher.Invoke(new Action(() =>
                {
                    progressBar1.IsIndeterminate = false;
                }));
            }
        }

        private void VerarbeiteBuchungen(Daten pD, int pLeserID, ref int pAB, bool pCheckDoubles)
        {
            foreach (Daten_Buchung lvD2 in pD.Buchungen)
            {
                // Incremented before processing, so pAB counts every booking, including duplicates
                // and ones that fail.
                pAB++;
                try
                {
                    // Sw-Rel 1.0.7.5

                    int lvMitID = 0;
                    int lvZFID = 0;
                    // Only the stored transponder is upper-cased, so the booking's number must
                    // already match it in upper case.
                    EnumerableRowCollection<dsStammdaten.tblMitarbeiterRow> lvExistingMitaByTranspNr =
                                                from m in gv.Stammdaten.tblMitarbeiter
                                                where !m.IsTransponderNull() && m.Transponder.ToUpperInvariant() == lvD2.TransponderNr
                                                select m;
                    foreach (dsStammdaten.tblMitarbeiterRow lvMitRow in lvExistingMitaByTranspNr)
                    {
                        // An employee matches when the booking date is on or after TPBegin and, if
                        // TPEnd is set, on or before it. The first match wins; with none, both IDs
                        // stay 0.
                        if (lvD2.BuchungsDatum >= lvMitRow.TPBegin)
                        {
                            if (!lvMitRow.IsTPEndNull())
                            {
                                if (lvD2.BuchungsDatum <= lvMitRow.TPEnd)
                                {
                                    lvMitID = lvMitRow.ID;

                                    // The time schema ID comes from the related schema row, or is
                                    // 0 when the employee has none.
                                    lvZFID = lvMitRow.IsZeitschemaNull() ? 0 : lvMitRow.tblZeitschemasRow.ID;
                                    break;
                                }
                            }
                            else
                            {
                                lvMitID = lvMitRow.ID;
                                lvZFID = lvMitRow.IsZeitschemaNull() ? 0 : lvMitRow.tblZeitschemasRow.ID;
                                break;
                            }
                        }
                    }
                    // Zuordnung f. BuchungsArt zwischen BELLEZA und GSM-Server-BELLEZA
                    byte lvBA;
                    // "00" maps to Kommend and "80" to Gehend; any other code is stored as
                    // Unbekannt.
                    if (lvD2.BuchungsArt == "00")
                        lvBA = (byte)eBuchungsArt.Kommend;
                    else if (lvD2.BuchungsArt == "80")
                        lvBA = (byte)eBuchungsArt.Gehend;
                    else
                        lvBA = (byte)eBuchungsArt.Unbekannt;

                    bool lvDoubleOk = true;
                    if (pCheckDoubles)
                    {
                        // An event counts as a duplicate only when transponder, date, type,
                        // employee and time schema all equal an existing one.
                        dsProt.tblEventsRow lvDub = gv.Prot.tblEvents.FirstOrDefault(x => x.TransponderNr == lvD2.TransponderNr && x.BuchungsDatum == lvD2.BuchungsDatum && x.BuchungsArt == lvBA && x.MitID == lvMitID && x.ZFID == lvZFID);
                        if (lvDub != null)
                            lvDoubleOk = false;
                    }

                    // pLeserID is the terminal ID, or 0 for GSM imports.
                    if (lvDoubleOk)
                        gv.Prot.tblEvents.AddtblEventsRow(pLeserID, lvD2.TransponderNr, lvD2.BuchungsDatum, lvBA, 0, lvMitID, lvZFID);
                }
                catch (Exception ex)
                {
                    Log.AddLine_Err_Mthd(ex.Message);
                }
            }
        }

        private void GrabGSMTask(CancellationToken pCT)
        {
            try
            {
                Thread.CurrentThread.Name = "GrabGSMTask";

                // Wenn GSM nicht lizenziert ist Abbruch nach fehlermeldung
                if (!gv.Licence.GSM)
                {
                    // Without the GSM licence the task logs and returns; the finally still resets
                    // the progress bar.
                    Log.AddLine_Err_Mthd("GSM Funktionalität ist nicht lizenziert.");
                    return;
                }

                ChannelFactory<IDataExchange> lvChannel = null;
                try
                {
                    Dispatcher.Invoke(new Action(() => { progressBar1.IsIndeterminate = true; }));

                    // WCF-Service vorbereiten
                    NetTcpBinding lvBinding = new NetTcpBinding()
                    {
                        MaxBufferPoolSize = 10000000,
                        MaxBufferSize = 10000000,
                        MaxReceivedMessageSize = 10000000
                    };
                    // Limits of 10,000,000 on buffers and reader quotas let the whole data set
                    // arrive in one message; security is off at both transport and message level.
                    lvBinding.ReaderQuotas.MaxArrayLength = 10000000;
                    lvBinding.ReaderQuotas.MaxBytesPerRead = 10000000;
                    lvBinding.ReaderQuotas.MaxNameTableCharCount = 10000000;
                    lvBinding.ReaderQuotas.MaxStringContentLength = 10000000;
                    lvBinding.Security.Mode = SecurityMode.None;
                    lvBinding.Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
                    lvBinding.Security.Message.ClientCredentialType = MessageCredentialType.None;

                    // Parameter holen
                    dsStammdaten.tblOptionsRow lvOptRow = gv.Stammdaten.tblOptions[0];

                    // Dienst erreichen
                    Log.AddLine_Mthd(LogLevel.Overview, "Verbinde zu: " + lvOptRow.GSMExchangeIP + ":" + lvOptRow.GSMExchangePort);
                    // The endpoint is built from the IP and port in the first options row, with
                    // the path /DataExchange.
                    lvChannel = new ChannelFactory<IDataExchange>(lvBinding, new EndpointAddress("net.tcp://" + lvOptRow.GSMExchangeIP + ":" + lvOptRow.GSMExchangePort + "/DataExchange"));
                    IDataExchange lvDE = lvChannel.CreateChannel();

                    Log.AddLine_Mthd(LogLevel.Overview, "Hole Daten...");
                    List<Daten> lvDatenList;
                    string lvFehler;
                    // The service returns success, plus the data list and an error text through
                    // out parameters.
                    if (lvDE.HoleAlleDaten(out lvDatenList, out lvFehler))
                    {
                        // Daten verarbeiten
                        Log.AddLine_Mthd(LogLevel.Overview, "Importiere Daten...");
                        int lvAB = 0;
                        foreach (Daten lvD in lvDatenList)
                        {
                            // GSM bookings are stored with terminal ID 0 and without the duplicate
                            // check.
                            VerarbeiteBuchungen(lvD, 0, ref lvAB, false);

                        }
                        Log.AddLine_Mthd(LogLevel.Overview, lvAB.ToString() + " Buchungen importiert.");

                        // Als erledigt markieren im GSM-Dienst
                        try
                        {
                            // The protocol is saved to file before the service is asked to delete
                            // its data; if saving throws, the delete is skipped and the data stay
                            // on the server.
                            gv.Prot.AcceptChanges();
                            CodaBib.gf.SaveSerObj(gc.ProtDat, gv.Prot, false, true);

                            lvDE.LoescheAlleDaten();
                        }
                        catch (Exception ex)
                        {
                            Log.AddLine_Err_Mthd(ex.Message);
                        }
                    }
                    else
                        Log.AddLine_Err_Mthd("ZE03GSM Dienst meldet folgenden Fehler: " + lvFehler);

                    // Verbindung schliessen
                    lvChannel.Close();
                }
                catch (Exception ex)
                {
                    // On failure the factory is aborted rather than closed, since a faulted WCF
                    // channel cannot be closed normally.
                    if (lvChannel != null) lvChannel.Abort();
                    Log.AddLine_Err_Mthd(ex.Message);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Log.AddLine_Err_Mthd(ex.Message);
            }
            finally
            {
                Dispatcher.Invoke(new Action(() => { progressBar1.IsIndeterminate = false; }));
            }
        }

        private void cmbLogLevel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stored as a byte in the first options row, the same cell the constructor reads.
            gv.Stammdaten.tblOptions.Rows[0]["LogLevel"] = (byte)cmbLogLevel.SelectedIndex;
            gv.Stammdaten.tblOptions.AcceptChanges();

            Log.Level = (LogLevel)cmbLogLevel.SelectedIndex;
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void dataGrid1_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Reset first so a row that was orange during an earlier grab does not keep that
            // colour.
            e.Row.Background = Brushes.White;            // Background default color

            DataRowView lvDRV = e.Row.Item as DataRowView;
            if(lvDRV != null)
            {
                dsStammdaten.tblTerminalsRow lvTR = lvDRV.Row as dsStammdaten.tblTerminalsRow;
                if (lvTR != null)
                {
                    // Only the row of the terminal currently being read turns orange.
                    if(lvTR.ID == _GrabID)
                        e.Row.Background = Brushes.Orange;
                }
            }
        }
    }
}
