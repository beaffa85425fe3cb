/*
 * Copies master data from a SQL Server time-recording database into a `BELLEZA` dataset and saves
 * it as `Stammdaten.dat` beside the application. A button click starts `ImportTask` on a worker
 * thread, and `AfterImportTask` runs after it finishes. `ImportTask` opens one connection stored
 * in `_Con` and calls the `Hole*` readers in a fixed order: time schemas, departments, employees,
 * transponders, terminals and holidays. The order matters because employee rows look up
 * `_Zeitschemas` and `_Abteilungen` by source id, and transponder rows look up `_Mitarbeiter`.
 * Each reader catches its own exceptions and logs them in red, so a failing step does not stop the
 * steps after it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using SD = BELLEZA.dsStammdaten;

namespace ZE03Import
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Maps the source department id to its trimmed name; `HoleMitarbeiter` uses it to fill
        /// `Abteilung`.
        /// </summary>
        private Dictionary<int, string> _Abteilungen = new Dictionary<int, string>();
        /// <summary>
        /// Maps the source `timewin` id to a schema name that is unique within this map;
        /// `HoleMitarbeiter` uses it to fill `Zeitschema`.
        /// </summary>
        private Dictionary<int, string> _Zeitschemas = new Dictionary<int, string>();
        /// <summary>
        /// Maps the source person id to the employee row already added to `_SD`, so `HoleTP` can
        /// later set transponder fields on that same row.
        /// </summary>
        private Dictionary<int, SD.tblMitarbeiterRow> _Mitarbeiter = new Dictionary<int, SD.tblMitarbeiterRow>();

        /// <summary>
        /// Full path of the output file, fixed once in the constructor.
        /// </summary>
        private string _StammdatenDat;
        /// <summary>
        /// Open only while `ImportTask` runs; every `Hole*` method issues its commands on it.
        /// </summary>
        private SqlConnection _Con;
        /// <summary>
        /// Dataset being filled by the current import; `ImportTask` replaces it on every run.
        /// </summary>
        private SD _SD;

        public MainWindow()
        {
            InitializeComponent();
            // Uses the location of the running application's assembly so the output file lands
            // next to the executable.
            string r = System.Windows.Application.Current.GetType().Assembly.Location;
            string path = System.IO.Path.GetDirectoryName(r);
            // Makes sure a separator is present before the file name is appended, for example
            // `C:\App` becomes `C:\App\Stammdaten.dat`.
            if (!path.EndsWith("\\")) { path += "\\"; }
            _StammdatenDat = path + "Stammdaten.dat";
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            // Shows an indeterminate progress bar and disables the button while the import runs;
            // `AfterImportTask` reverses both.
            progressBar1.IsIndeterminate = true;
            btnImport.IsEnabled = false;

            // The continuation runs whether `ImportTask` completes or faults, so the UI is always
            // restored.
            Task.Factory.StartNew(() => ImportTask()).ContinueWith((a) => AfterImportTask());
        }

        private void AfterImportTask()
        {
            // Runs on a pool thread after the task, so UI controls must be changed through the
            // dispatcher.
            this.Dispatcher.Invoke(new Action(() =>
                {
                    progressBar1.IsIndeterminate = false;
                    btnImport.IsEnabled = true;
                }), null);
        }

        private void ImportTask()
        {
            try
            {
                // A new dataset per run, so repeated imports start from empty tables rather than
                // adding to the previous result.
                _SD = new SD();
                using (_Con = new SqlConnection("Integrated Security=SSPI;Data Source=.\\ZE2003DATABASE;Initial Catalog=zedb;User ID=sa;Password=YOUR_PASSWORD"))
                {
                    // An error opening the connection jumps to the outer catch, skipping all reads
                    // and the save.
                    _Con.Open();

                    AddLogRow("Hole Zeitschemas", System.Windows.Media.Brushes.Black);
                    HoleZeitschema();
                    AddLogRow("Hole Abteilungen", System.Windows.Media.Brushes.Black);
                    HoleAbteilung();
                    AddLogRow("Hole Mitarbeiter", System.Windows.Media.Brushes.Black);
                    HoleMitarbeiter();
                    AddLogRow("Hole TP", System.Windows.Media.Brushes.Black);
                    HoleTP();
                    AddLogRow("Hole Terminals", System.Windows.Media.Brushes.Black);
                    HoleTerminals();
                    AddLogRow("Hole Feiertage", System.Windows.Media.Brushes.Black);
                    HoleFeiertage();
                }
                //SD_Defaults:
                BELLEZA.App.SD_ApplyDefaults(_SD, false);
                //speichern:
                _SD.AcceptChanges();
                // Runs after the connection is disposed. Because each `Hole*` method swallows its
                // own errors, the file is still written with whatever rows the steps that failed
                // managed to add.
                CodaBib.gf.SaveSerObj(_StammdatenDat, _SD, true, false);

            }
            catch (Exception ex)
            {
                AddLogRow(ex.Message, System.Windows.Media.Brushes.Red);
            }
            finally 
            {
                // Clears the field so no method keeps using the disposed connection.
                _Con = null;
            }
        }

        private void HoleZeitschema()
        {
            try
            {
                // Cleared on each run so ids from an earlier import cannot be matched.
                _Zeitschemas.Clear();
                using (SqlCommand cmd = new SqlCommand("SELECT * FROM timewin", _Con))
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        // Rows need both an id (column 0) and a name (column 1); names that are
                        // blank after trimming are skipped as well.
                        if (!dr.IsDBNull(0) && !dr.IsDBNull(1))
                        {
                            string s = dr[1].ToString().Trim();
                            if (s != string.Empty)
                            {
                                //doublettencheck:
                                if (_Zeitschemas.ContainsValue(s))
                                {
                                    // Appends the first free number from 2 upward, so a third
                                    // `Normal` becomes `Normal3` after `Normal` and `Normal2` are
                                    // taken.
                                    for (int i = 2; i < int.MaxValue; i++)
                                    {
                                        if (!_Zeitschemas.ContainsValue(s + i.ToString()))
                                        {
                                            _Zeitschemas.Add(dr.GetInt32(0), s + i.ToString());
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    _Zeitschemas.Add(dr.GetInt32(0), s);
                                }
                            }
                        }
                    }
                    dr.Close();
                }

                SD.tblZeitschemasRow z;
                SD.tblZS_TagRow[] t;
                SD.tblZS_TagRow tageRow;
                byte j;

                //tblZeitschema_tag lesen
                foreach (KeyValuePair<int, string> kvp in _Zeitschemas)
                {
                    //zschema erstellen:
                    z = _SD.tblZeitschemas.NewtblZeitschemasRow();
                    z.Bezeichnung = kvp.Value;
                    // Eight day rows per schema, one per slot.
                    t = new SD.tblZS_TagRow[8];
                    {
                        // Columns 3 to 10 of the new schema row supply the `TagID` values, so slot
                        // 0 takes column 3 and slot 7 takes column 10.
                        for (byte i = 3; i < 11; i++)
                        {
                            tageRow = _SD.tblZS_Tag.NewtblZS_TagRow();
                            // Each day row carries the schema's `ID` as its link to the schema.
                            tageRow.ID = z.ID;
                            tageRow.TagID = (int)z[i];
                            t[i - 3] = tageRow;
                        }
                        //tagesdaten:
                        using (SqlCommand cmd = new SqlCommand("SELECT * FROM timewinday WHERE timewin_id=@timewin_id ORDER BY timewinday_day", _Con))
                        {
                            // Uses the source key of this schema; the names stored in the dataset
                            // are the deduplicated ones.
                            cmd.Parameters.AddWithValue("@timewin_id", kvp.Key);
                            using (SqlDataReader dr = cmd.ExecuteReader())
                            {
                                // Day rows from the source, sorted by `timewinday_day`, fill the
                                // slots in order; slots with no matching source row keep only `ID`
                                // and `TagID`.
                                j = 0;
                                while (dr.Read())
                                {
                                    // Pause is read as an int and narrowed to `UInt16`; the
                                    // working time in column 6 is stored as a `DateTime`.
                                    if (!dr.IsDBNull(5)) { t[j].Pause = (UInt16)dr.GetInt32(5); }
                                    if (!dr.IsDBNull(6)) { t[j].Arbeitszeit = dr.GetDateTime(6); }
                                    j++;
                                }
                                dr.Close();
                            }
                        }
                    }
                    // The schema row is added before its day rows, and only after all its day data
                    // is read.
                    _SD.tblZeitschemas.AddtblZeitschemasRow(z);
                    for (int i = 0; i < t.Length; i++) { _SD.tblZS_Tag.AddtblZS_TagRow(t[i]); }
                }
            }
            catch (Exception ex)
            {
                AddLogRow(ex.Message, System.Windows.Media.Brushes.Red);
            }
        }

        private void HoleAbteilung()
        {
            try
            {
                _Abteilungen.Clear();
                using (SqlCommand cmd = new SqlCommand("SELECT * FROM abteilung", _Con))
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        if (!dr.IsDBNull(0) && !dr.IsDBNull(1))
                        {
                            string s = dr[1].ToString().Trim();
                            if (s != string.Empty)
                            {
                                // The dataset row holds only the name; the source id stays in
                                // `_Abteilungen`. If an id is repeated, `Add` throws and the catch
                                // ends the loop, skipping the remaining departments.
                                _SD.tblAbteilungen.AddtblAbteilungenRow(s);
                                _Abteilungen.Add(dr.GetInt32(0), s);
                            }
                        }
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                AddLogRow(ex.Message, System.Windows.Media.Brushes.Red);
            }
        }

        private void HoleMitarbeiter()
        {
            try
            {
                _Mitarbeiter.Clear();
                using (SqlCommand cmd = new SqlCommand("SELECT * FROM person", _Con))
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        // Last name (column 1) and first name (column 2) must both be present and
                        // non-empty; unlike other names they are not trimmed.
                        if (!dr.IsDBNull(1) && !dr.IsDBNull(2) && dr[1].ToString() != string.Empty && dr[2].ToString() != string.Empty)
                        {
                            SD.tblMitarbeiterRow m = _SD.tblMitarbeiter.NewtblMitarbeiterRow();
                            m.Name = dr[1].ToString();
                            m.Vorname = dr[2].ToString();
                            //Extrafelder
                            if (!dr.IsDBNull(3)) { m.Strasse = dr[3].ToString(); }
                            if (!dr.IsDBNull(4)) { m.PLZ = dr[4].ToString(); }
                            if (!dr.IsDBNull(5)) { m.Ort = dr[5].ToString(); }
                            if (!dr.IsDBNull(6)) { m.GebDatum = dr.GetDateTime(6); }
                            if (!dr.IsDBNull(7)) { m.Eintritt = dr.GetDateTime(7); }
                            if (!dr.IsDBNull(8)) { m.Austritt = dr.GetDateTime(8); }
                            if (!dr.IsDBNull(9)) { m.TelNr = dr[9].ToString(); }
                            if (!dr.IsDBNull(10)) { m.MobilNr = dr[10].ToString(); }
                            if (!dr.IsDBNull(11)) { m.TelNrIntern = dr[11].ToString(); }
                            if (!dr.IsDBNull(12)) { m.eMail1 = dr[12].ToString(); }
                            if (!dr.IsDBNull(13)) { m.eMail2 = dr[13].ToString(); }
                            if (!dr.IsDBNull(14))
                            {
                                int zid = dr.GetInt32(14);
                                // A schema id that was skipped or is unknown leaves `Zeitschema`
                                // unset rather than failing.
                                if (_Zeitschemas.ContainsKey(zid))
                                {
                                    m.Zeitschema = _Zeitschemas[zid];
                                }
                            }
                            if (!dr.IsDBNull(15))
                            {
                                int aid = dr.GetInt32(15);
                                if (_Abteilungen.ContainsKey(aid))
                                {
                                    m.Abteilung = _Abteilungen[aid];
                                }
                            }
                            _SD.tblMitarbeiter.AddtblMitarbeiterRow(m);
                            // Keyed by column 0, the source person id, which `HoleTP` matches
                            // against column 5 of `tagview`.
                            _Mitarbeiter.Add(dr.GetInt32(0), m);
                        }
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                AddLogRow(ex.Message, System.Windows.Media.Brushes.Red);
            }
        }

        /// <summary>
        /// Each `tagview` row with a non-blank code (column 4) creates a transponder if none with
        /// that code exists yet and, when its person id (column 5) was imported, links it to that
        /// employee.
        /// </summary>
        private void HoleTP()
        {
            try
            {
                string s;
                string bez;
                using (SqlCommand cmd = new SqlCommand("SELECT * FROM tagview", _Con))
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        if (!dr.IsDBNull(4))
                        {
                            s = dr[4].ToString().Trim();
                            if (s != string.Empty)
                            {
                                bez = string.Empty;
                                if (!dr.IsDBNull(2)) { bez = dr[2].ToString().Trim(); }
                                // A code seen again does not add a second row, and its description
                                // stays the one from the first row.
                                SD.tblTransponderRow trow = _SD.tblTransponder.FindByTP(s);
                                //wenn nicht vorhanden:
                                if (trow == null)
                                {
                                    _SD.tblTransponder.AddtblTransponderRow(s, bez);
                                }
                                //Mitarbeiter holen:
                                if (!dr.IsDBNull(5))
                                {
                                    int pid = dr.GetInt32(5);
                                    if (_Mitarbeiter.ContainsKey(pid))
                                    {
                                        // When several rows name the same person, the fields from
                                        // the last row read remain.
                                        _Mitarbeiter[pid].Transponder = s;
                                        // The transponder's start and end dates are set only when
                                        // present, so an earlier row's date can remain if a later
                                        // row has a null in that column.
                                        if (!dr.IsDBNull(6)) { _Mitarbeiter[pid].TPBegin = dr.GetDateTime(6); }
                                        if (!dr.IsDBNull(7)) { _Mitarbeiter[pid].TPEnd = dr.GetDateTime(7); }
                                    }
                                }
                            }
                        }
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                AddLogRow(ex.Message, System.Windows.Media.Brushes.Red);
            }
        }

        private void HoleTerminals()
        {
            try
            {
                string ip;
                SD.tblTerminalsRow trow;
                using (SqlCommand cmd = new SqlCommand("SELECT * FROM terminal", _Con))
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        // Every source row becomes a terminal row; none is skipped.
                        trow = _SD.tblTerminals.NewtblTerminalsRow();
                        if (!dr.IsDBNull(3)) { trow.Bez = dr[3].ToString().Trim(); }
                        //COMPORT oder TCPIP
                        if (!dr.IsDBNull(8))
                        {
                            ip = dr[8].ToString().Trim();
                            trow.Typ = (byte)BELLEZA.eTermTypes.Ethernet;
                            trow.COM_IP = ip;
                        }
                        else
                        {
                            trow.COM_IP = "COMx";
                        }

                        if (!dr.IsDBNull(6)) { trow.SerienNr = dr[6].ToString().Trim(); }
                        _SD.tblTerminals.AddtblTerminalsRow(trow);
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                AddLogRow(ex.Message, System.Windows.Media.Brushes.Red);
            }
        }

        private void HoleFeiertage()
        {
            try
            {
                SD.tblFeiertageRow frow;
                string s;

                using (SqlCommand cmd = new SqlCommand("SELECT * FROM feiertage", _Con))
                using (SqlDataReader dr = cmd.ExecuteReader())
                {

                    while (dr.Read())
                    {
                        // Only holidays with a non-blank name (column 1) are imported.
                        if (!dr.IsDBNull(1))
                        {
                            s = dr[1].ToString().Trim();
                            if (s != string.Empty)
                            {
                                frow = _SD.tblFeiertage.NewtblFeiertageRow();
                                frow.Name = s;
                                if (!dr.IsDBNull(2)) { frow.FixDatum = dr.GetDateTime(2); }
                                // Null flags in columns 3 and 5 become `false`.
                                if (dr.IsDBNull(3)) { frow.Berechnet = false; }
                                else { frow.Berechnet = dr.GetBoolean(3); }
                                // The day offset relative to Easter is read as an int and narrowed
                                // to `short`.
                                if (!dr.IsDBNull(4)) { frow.TageNachOstern = (short)dr.GetInt32(4); }
                                if (dr.IsDBNull(5)) { frow.Activ = false; }
                                else { frow.Activ = dr.GetBoolean(5); }
                                _SD.tblFeiertage.AddtblFeiertageRow(frow);
                            }
                        }
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                AddLogRow(ex.Message, System.Windows.Media.Brushes.Red);
            }
        }

        /// <summary>
        /// Worker threads call this to write to the log. `Invoke` blocks them until the line is
        /// added, so log lines appear in call order.
        /// </summary>
        private void AddLogRow(string pText, System.Windows.Media.Brush pBrush)
        {
            this.Dispatcher.Invoke(new Action(() =>
                {
                    // An empty range at the end of the document, so setting `Text` appends the
                    // line and the colour is applied only to that line.
                    TextRange textRange = new TextRange(richTextBox1.Document.ContentEnd, richTextBox1.Document.ContentEnd);
                    textRange.Text = pText + System.Environment.NewLine;
                    textRange.ApplyPropertyValue(TextElement.ForegroundProperty, pBrush);
                    richTextBox1.ScrollToEnd();
                }), null);
        }

    }
}
