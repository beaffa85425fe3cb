/*
 * Holds the master data in eight typed tables joined by four relations. Employees point to a
 * department, a time schema and a transponder by value, and each time schema owns its day rows by
 * ID. Deleting a department, schema or transponder clears the matching employee field instead of
 * deleting the employee, while deleting a schema removes its day rows. App.SD_ApplyDefaults adds
 * one options row and the standard holidays when those tables are empty. Typed getters cast values
 * directly, so a column with no default or null check must be set before it is read.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace BELLEZA
{
    /// <summary>
    /// Stammdaten (Stammdaten.dat): Mitarbeiter, Abteilungen, Zeitschemas, Transponder, Terminals, Feiertage, Optionen
    /// </summary>
    [Serializable]
    public class dsStammdaten : DataSet
    {
        private tblMitarbeiterDataTable _tblMitarbeiter;
        private tblAbteilungenDataTable _tblAbteilungen;
        private tblZeitschemasDataTable _tblZeitschemas;
        private tblZS_TagDataTable _tblZS_Tag;
        private tblTransponderDataTable _tblTransponder;
        private tblTerminalsDataTable _tblTerminals;
        private tblFeiertageDataTable _tblFeiertage;
        private tblOptionsDataTable _tblOptions;

        public dsStammdaten()
        {
            InitClass();
        }

        /// <summary>
        /// InitClass creates the tables and relations before GetSerializationData loads the stored
        /// rows into them.
        /// </summary>
        protected dsStammdaten(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
            InitClass();
            GetSerializationData(info, context);
        }

        /// <summary>
        /// Tables are created before the relations, because each Relations.Add needs the columns of
        /// both tables to exist in this set.
        /// </summary>
        private void InitClass()
        {
            DataSetName = "dsStammdaten";
            _tblMitarbeiter = new tblMitarbeiterDataTable();
            Tables.Add(_tblMitarbeiter);
            _tblAbteilungen = new tblAbteilungenDataTable();
            Tables.Add(_tblAbteilungen);
            _tblZeitschemas = new tblZeitschemasDataTable();
            Tables.Add(_tblZeitschemas);
            _tblZS_Tag = new tblZS_TagDataTable();
            Tables.Add(_tblZS_Tag);
            _tblTransponder = new tblTransponderDataTable();
            Tables.Add(_tblTransponder);
            _tblTerminals = new tblTerminalsDataTable();
            Tables.Add(_tblTerminals);
            _tblFeiertage = new tblFeiertageDataTable();
            Tables.Add(_tblFeiertage);
            _tblOptions = new tblOptionsDataTable();
            Tables.Add(_tblOptions);
            // This relation is on the Abteilung text. It adds a unique constraint on the parent
            // column and a foreign key on tblMitarbeiter.Abteilung, so an employee's department
            // must be null or an existing Abteilung. SetNull makes deleting a department set the
            // employee's value to DBNull. Renaming a department still cascades the new name,
            // because the update rule stays at its default.
            Relations.Add("tblAbteilungen_tblMitarbeiter", _tblAbteilungen.Columns["Abteilung"], _tblMitarbeiter.Columns["Abteilung"]).ChildKeyConstraint.DeleteRule = Rule.SetNull;
            // Links by Bezeichnung, not ID, so renaming a schema rewrites the Zeitschema of its
            // employees. Deleting the schema sets their Zeitschema to DBNull.
            Relations.Add("tblZeitschemas_tblMitarbeiter", _tblZeitschemas.Columns["Bezeichnung"], _tblMitarbeiter.Columns["Zeitschema"]).ChildKeyConstraint.DeleteRule = Rule.SetNull;
            // Works the same way for transponders: an employee's Transponder must be null or an
            // existing TP, and deleting the transponder clears it.
            Relations.Add("tblTransponder_tblMitarbeiter", _tblTransponder.Columns["TP"], _tblMitarbeiter.Columns["Transponder"]).ChildKeyConstraint.DeleteRule = Rule.SetNull;
            // No delete rule is changed here, so the default Cascade applies. Deleting a time
            // schema deletes all its tblZS_Tag rows, and changing its ID moves them along.
            Relations.Add("FK_tblZeitschemas_tblZS_Tag", _tblZeitschemas.Columns["ID"], _tblZS_Tag.Columns["ID"]);
        }

        public tblMitarbeiterDataTable tblMitarbeiter { get { return _tblMitarbeiter; } }

        public tblAbteilungenDataTable tblAbteilungen { get { return _tblAbteilungen; } }

        public tblZeitschemasDataTable tblZeitschemas { get { return _tblZeitschemas; } }

        public tblZS_TagDataTable tblZS_Tag { get { return _tblZS_Tag; } }

        public tblTransponderDataTable tblTransponder { get { return _tblTransponder; } }

        public tblTerminalsDataTable tblTerminals { get { return _tblTerminals; } }

        public tblFeiertageDataTable tblFeiertage { get { return _tblFeiertage; } }

        public tblOptionsDataTable tblOptions { get { return _tblOptions; } }

        public class tblMitarbeiterDataTable : cDataTable<tblMitarbeiterRow>
        {
            public tblMitarbeiterDataTable() : base("tblMitarbeiter", pBuilder => new tblMitarbeiterRow(pBuilder))
            {
                // ID auto-numbers from 1 and is the key. Name and Vorname default to an empty
                // string, so their getters work on a new row. Most other columns have no default
                // and throw when read before being set.
                Columns.Add(new DataColumn("ID", typeof(int)) { AutoIncrement = true, AutoIncrementSeed = 1, AutoIncrementStep = 1 });
                Columns.Add(new DataColumn("Name", typeof(string)) { DefaultValue = string.Empty });
                Columns.Add(new DataColumn("Vorname", typeof(string)) { DefaultValue = string.Empty });
                Columns.Add("Strasse", typeof(string));
                Columns.Add("PLZ", typeof(string));
                Columns.Add("Ort", typeof(string));
                Columns.Add("GebDatum", typeof(DateTime));
                Columns.Add("Eintritt", typeof(DateTime));
                Columns.Add("Austritt", typeof(DateTime));
                Columns.Add("TelNr", typeof(string));
                Columns.Add("MobilNr", typeof(string));
                Columns.Add("TelNrIntern", typeof(string));
                Columns.Add("eMail1", typeof(string));
                Columns.Add("eMail2", typeof(string));
                Columns.Add("Abteilung", typeof(string));
                Columns.Add("Zeitschema", typeof(string));
                // Abteilung, Zeitschema and Transponder hold the parent's value as text, and the
                // relations in InitClass check them.
                Columns.Add("Transponder", typeof(string));
                // TPBegin gets a fixed default date, while TPEnd has none; IsTPEndNull tells
                // whether an end is set.
                Columns.Add(new DataColumn("TPBegin", typeof(DateTime)) { DefaultValue = new DateTime(2000, 1, 1) });
                Columns.Add("TPEnd", typeof(DateTime));
                // Ausblenden has no default, so a new employee starts with DBNull; check
                // IsAusblendenNull before reading it.
                Columns.Add("Ausblenden", typeof(bool));
                PrimaryKey = new DataColumn[] { Columns["ID"] };
            }

            /// <summary>
            /// The detached row already holds its next auto ID and the column defaults.
            /// </summary>
            public tblMitarbeiterRow NewtblMitarbeiterRow() { return (tblMitarbeiterRow)NewRow(); }

            public void AddtblMitarbeiterRow(tblMitarbeiterRow pRow) { Rows.Add(pRow); }
        }

        public class tblMitarbeiterRow : DataRow
        {
            internal tblMitarbeiterRow(DataRowBuilder pBuilder) : base(pBuilder) { }

            public int ID { get { return (int)this["ID"]; } set { this["ID"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public string Vorname { get { return (string)this["Vorname"]; } set { this["Vorname"] = value; } }
            public string Strasse { get { return (string)this["Strasse"]; } set { this["Strasse"] = value; } }
            public string PLZ { get { return (string)this["PLZ"]; } set { this["PLZ"] = value; } }
            public string Ort { get { return (string)this["Ort"]; } set { this["Ort"] = value; } }
            public DateTime GebDatum { get { return (DateTime)this["GebDatum"]; } set { this["GebDatum"] = value; } }
            public DateTime Eintritt { get { return (DateTime)this["Eintritt"]; } set { this["Eintritt"] = value; } }
            public DateTime Austritt { get { return (DateTime)this["Austritt"]; } set { this["Austritt"] = value; } }
            public string TelNr { get { return (string)this["TelNr"]; } set { this["TelNr"] = value; } }
            public string MobilNr { get { return (string)this["MobilNr"]; } set { this["MobilNr"] = value; } }
            public string TelNrIntern { get { return (string)this["TelNrIntern"]; } set { this["TelNrIntern"] = value; } }
            public string eMail1 { get { return (string)this["eMail1"]; } set { this["eMail1"] = value; } }
            public string eMail2 { get { return (string)this["eMail2"]; } set { this["eMail2"] = value; } }
            public string Abteilung { get { return (string)this["Abteilung"]; } set { this["Abteilung"] = value; } }
            public string Zeitschema { get { return (string)this["Zeitschema"]; } set { this["Zeitschema"] = value; } }
            public string Transponder { get { return (string)this["Transponder"]; } set { this["Transponder"] = value; } }
            public DateTime TPBegin { get { return (DateTime)this["TPBegin"]; } set { this["TPBegin"] = value; } }
            public DateTime TPEnd { get { return (DateTime)this["TPEnd"]; } set { this["TPEnd"] = value; } }
            public bool Ausblenden { get { return (bool)this["Ausblenden"]; } set { this["Ausblenden"] = value; } }

            /// <summary>
            /// Null checks exist only for Zeitschema, Transponder, TPEnd and Ausblenden. Every
            /// other getter throws InvalidCastException if its column holds DBNull.
            /// </summary>
            public bool IsZeitschemaNull() { return IsNull("Zeitschema"); }

            public bool IsTransponderNull() { return IsNull("Transponder"); }

            /// <summary>
            /// Writing DBNull ends the link to tblTransponder, and a null child value always
            /// satisfies the foreign key.
            /// </summary>
            public void SetTransponderNull() { this["Transponder"] = DBNull.Value; }

            public bool IsTPEndNull() { return IsNull("TPEnd"); }

            public bool IsAusblendenNull() { return IsNull("Ausblenden"); }

            /// <summary>
            /// Follows the Bezeichnung relation to the employee's schema row, and returns null when
            /// Zeitschema is DBNull.
            /// </summary>
            public tblZeitschemasRow tblZeitschemasRow { get { return (tblZeitschemasRow)GetParentRow(Table.ParentRelations["tblZeitschemas_tblMitarbeiter"]); } }
        }

        public class tblAbteilungenDataTable : cDataTable<tblAbteilungenRow>
        {
            public tblAbteilungenDataTable() : base("tblAbteilungen", pBuilder => new tblAbteilungenRow(pBuilder))
            {
                Columns.Add("Abteilung", typeof(string));
                // The department name itself is the primary key, so names are unique and a null
                // name is rejected.
                PrimaryKey = new DataColumn[] { Columns["Abteilung"] };
            }

            public tblAbteilungenRow NewtblAbteilungenRow() { return (tblAbteilungenRow)NewRow(); }

            public void AddtblAbteilungenRow(tblAbteilungenRow pRow) { Rows.Add(pRow); }

            public tblAbteilungenRow AddtblAbteilungenRow(string pAbteilung)
            {
                // Adds a department by name; a name that is already present throws
                // ConstraintException.
                return (tblAbteilungenRow)Rows.Add(pAbteilung);
            }

            /// <summary>
            /// Searches by key and returns null for an unknown name.
            /// </summary>
            public tblAbteilungenRow FindByAbteilung(string pAbteilung) { return (tblAbteilungenRow)Rows.Find(pAbteilung); }
        }

        public class tblAbteilungenRow : DataRow
        {
            internal tblAbteilungenRow(DataRowBuilder pBuilder) : base(pBuilder) { }

            public string Abteilung { get { return (string)this["Abteilung"]; } set { this["Abteilung"] = value; } }
        }

        public class tblZeitschemasDataTable : cDataTable<tblZeitschemasRow>
        {
            public tblZeitschemasDataTable() : base("tblZeitschemas", pBuilder => new tblZeitschemasRow(pBuilder))
            {
                // ID auto-numbers from 1. Bezeichnung must be unique because employees reference
                // schemas by it. MaxAZIsUS defaults to false.
                Columns.Add(new DataColumn("ID", typeof(int)) { AutoIncrement = true, AutoIncrementSeed = 1, AutoIncrementStep = 1 });
                Columns.Add(new DataColumn("Bezeichnung", typeof(string)) { Unique = true });
                Columns.Add(new DataColumn("MaxAZIsUS", typeof(bool)) { DefaultValue = false });
                // Mo to Feiertag auto-number with step 8 and seeds 0 to 7. As long as the values
                // are generated, each new schema row gets eight numbers that no other slot or row
                // repeats: the first row gets Mo 0, Di 1 up to Feiertag 7, and the second row gets
                // Mo 8 up to Feiertag 15.
                Columns.Add(new DataColumn("Mo", typeof(int)) { AutoIncrement = true, AutoIncrementSeed = 0, AutoIncrementStep = 8 });
                Columns.Add(new DataColumn("Di", typeof(int)) { AutoIncrement = true, AutoIncrementSeed = 1, AutoIncrementStep = 8 });
                Columns.Add(new DataColumn("Mi", typeof(int)) { AutoIncrement = true, AutoIncrementSeed = 2, AutoIncrementStep = 8 });
                Columns.Add(new DataColumn("Do", typeof(int)) { AutoIncrement = true, AutoIncrementSeed = 3, AutoIncrementStep = 8 });
                Columns.Add(new DataColumn("Fr", typeof(int)) { AutoIncrement = true, AutoIncrementSeed = 4, AutoIncrementStep = 8 });
                Columns.Add(new DataColumn("Sa", typeof(int)) { AutoIncrement = true, AutoIncrementSeed = 5, AutoIncrementStep = 8 });
                Columns.Add(new DataColumn("So", typeof(int)) { AutoIncrement = true, AutoIncrementSeed = 6, AutoIncrementStep = 8 });
                Columns.Add(new DataColumn("Feiertag", typeof(int)) { AutoIncrement = true, AutoIncrementSeed = 7, AutoIncrementStep = 8 });
                PrimaryKey = new DataColumn[] { Columns["ID"] };
            }

            public tblZeitschemasRow NewtblZeitschemasRow() { return (tblZeitschemasRow)NewRow(); }

            /// <summary>
            /// Adding a schema whose Bezeichnung already exists throws ConstraintException.
            /// </summary>
            public void AddtblZeitschemasRow(tblZeitschemasRow pRow) { Rows.Add(pRow); }
        }

        public class tblZeitschemasRow : DataRow
        {
            internal tblZeitschemasRow(DataRowBuilder pBuilder) : base(pBuilder) { }

            public int ID { get { return (int)this["ID"]; } set { this["ID"] = value; } }
            public string Bezeichnung { get { return (string)this["Bezeichnung"]; } set { this["Bezeichnung"] = value; } }
            public bool MaxAZIsUS { get { return (bool)this["MaxAZIsUS"]; } set { this["MaxAZIsUS"] = value; } }
            public int Mo { get { return (int)this["Mo"]; } set { this["Mo"] = value; } }
            public int Di { get { return (int)this["Di"]; } set { this["Di"] = value; } }
            public int Mi { get { return (int)this["Mi"]; } set { this["Mi"] = value; } }
            public int Do { get { return (int)this["Do"]; } set { this["Do"] = value; } }
            public int Fr { get { return (int)this["Fr"]; } set { this["Fr"] = value; } }
            public int Sa { get { return (int)this["Sa"]; } set { this["Sa"] = value; } }
            public int So { get { return (int)this["So"]; } set { this["So"] = value; } }
            public int Feiertag { get { return (int)this["Feiertag"]; } set { this["Feiertag"] = value; } }

            /// <summary>
            /// Returns the day rows whose ID equals this schema's ID, or an empty array. The cast
            /// to tblZS_TagRow[] relies on the row type that cDataTable reports.
            /// </summary>
            public tblZS_TagRow[] GettblZS_TagRowsByFK_tblZeitschemas_tblZS_Tag() { return (tblZS_TagRow[])GetChildRows(Table.ChildRelations["FK_tblZeitschemas_tblZS_Tag"]); }
        }

        public class tblZS_TagDataTable : cDataTable<tblZS_TagRow>
        {
            public tblZS_TagDataTable() : base("tblZS_Tag", pBuilder => new tblZS_TagRow(pBuilder))
            {
                // ID refers to the owning schema and repeats across its day rows. TagID is the
                // primary key, so each day row needs a unique, non-null TagID.
                Columns.Add("ID", typeof(int));
                Columns.Add("TagID", typeof(int));
                // Arbeitszeit and MaxAZ default to DateTime.MinValue and Pause defaults to 0, so a
                // new day row can be read without errors.
                Columns.Add(new DataColumn("Arbeitszeit", typeof(DateTime)) { DefaultValue = DateTime.MinValue });
                Columns.Add(new DataColumn("MaxAZ", typeof(DateTime)) { DefaultValue = DateTime.MinValue });
                Columns.Add(new DataColumn("Pause", typeof(UInt16)) { DefaultValue = 0 });
                PrimaryKey = new DataColumn[] { Columns["TagID"] };
            }

            public tblZS_TagRow NewtblZS_TagRow() { return (tblZS_TagRow)NewRow(); }

            /// <summary>
            /// Adding a day row whose ID has no matching schema throws while constraints are
            /// enforced.
            /// </summary>
            public void AddtblZS_TagRow(tblZS_TagRow pRow) { Rows.Add(pRow); }
        }

        public class tblZS_TagRow : DataRow
        {
            internal tblZS_TagRow(DataRowBuilder pBuilder) : base(pBuilder) { }

            public int ID { get { return (int)this["ID"]; } set { this["ID"] = value; } }
            public int TagID { get { return (int)this["TagID"]; } set { this["TagID"] = value; } }
            public DateTime Arbeitszeit { get { return (DateTime)this["Arbeitszeit"]; } set { this["Arbeitszeit"] = value; } }
            public DateTime MaxAZ { get { return (DateTime)this["MaxAZ"]; } set { this["MaxAZ"] = value; } }
            public UInt16 Pause { get { return (UInt16)this["Pause"]; } set { this["Pause"] = value; } }
        }

        public class tblTransponderDataTable : cDataTable<tblTransponderRow>
        {
            public tblTransponderDataTable() : base("tblTransponder", pBuilder => new tblTransponderRow(pBuilder))
            {
                Columns.Add("TP", typeof(string));
                Columns.Add("Bez", typeof(string));
                // The TP value is both the key and the value that employees store in Transponder;
                // Bez has no default.
                PrimaryKey = new DataColumn[] { Columns["TP"] };
            }

            public tblTransponderRow NewtblTransponderRow() { return (tblTransponderRow)NewRow(); }

            public void AddtblTransponderRow(tblTransponderRow pRow) { Rows.Add(pRow); }

            public tblTransponderRow AddtblTransponderRow(string pTP, string pBez)
            {
                // Values follow the column order TP, Bez; a duplicate TP throws
                // ConstraintException.
                return (tblTransponderRow)Rows.Add(pTP, pBez);
            }

            /// <summary>
            /// Returns null when no transponder has that TP.
            /// </summary>
            public tblTransponderRow FindByTP(string pTP) { return (tblTransponderRow)Rows.Find(pTP); }
        }

        public class tblTransponderRow : DataRow
        {
            internal tblTransponderRow(DataRowBuilder pBuilder) : base(pBuilder) { }

            public string TP { get { return (string)this["TP"]; } set { this["TP"] = value; } }
            public string Bez { get { return (string)this["Bez"]; } set { this["Bez"] = value; } }
        }

        public class tblTerminalsDataTable : cDataTable<tblTerminalsRow>
        {
            public tblTerminalsDataTable() : base("tblTerminals", pBuilder => new tblTerminalsRow(pBuilder))
            {
                // IDs auto-number from 1. Typ, Activ and KeepDPtr have the defaults 0, true and
                // false. Bez, COM_IP, SerienNr, EventPtr and LastDownload start as DBNull.
                Columns.Add(new DataColumn("ID", typeof(int)) { AutoIncrement = true, AutoIncrementSeed = 1, AutoIncrementStep = 1 });
                Columns.Add("Bez", typeof(string));
                Columns.Add("COM_IP", typeof(string));
                Columns.Add(new DataColumn("Typ", typeof(byte)) { DefaultValue = 0 });
                Columns.Add("SerienNr", typeof(string));
                Columns.Add(new DataColumn("Activ", typeof(bool)) { DefaultValue = true });
                Columns.Add("EventPtr", typeof(string));
                Columns.Add(new DataColumn("KeepDPtr", typeof(bool)) { DefaultValue = false });
                Columns.Add("LastDownload", typeof(DateTime));
                PrimaryKey = new DataColumn[] { Columns["ID"] };
            }

            public tblTerminalsRow NewtblTerminalsRow() { return (tblTerminalsRow)NewRow(); }

            public void AddtblTerminalsRow(tblTerminalsRow pRow) { Rows.Add(pRow); }
        }

        public class tblTerminalsRow : DataRow
        {
            internal tblTerminalsRow(DataRowBuilder pBuilder) : base(pBuilder) { }

            public int ID { get { return (int)this["ID"]; } set { this["ID"] = value; } }
            public string Bez { get { return (string)this["Bez"]; } set { this["Bez"] = value; } }
            public string COM_IP { get { return (string)this["COM_IP"]; } set { this["COM_IP"] = value; } }
            public byte Typ { get { return (byte)this["Typ"]; } set { this["Typ"] = value; } }
            public string SerienNr { get { return (string)this["SerienNr"]; } set { this["SerienNr"] = value; } }
            public bool Activ { get { return (bool)this["Activ"]; } set { this["Activ"] = value; } }
            public string EventPtr { get { return (string)this["EventPtr"]; } set { this["EventPtr"] = value; } }
            public bool KeepDPtr { get { return (bool)this["KeepDPtr"]; } set { this["KeepDPtr"] = value; } }
            public DateTime LastDownload { get { return (DateTime)this["LastDownload"]; } set { this["LastDownload"] = value; } }

            /// <summary>
            /// Null checks exist for Bez, SerienNr and EventPtr. COM_IP and LastDownload have none,
            /// so their getters throw while the column is DBNull.
            /// </summary>
            public bool IsBezNull() { return IsNull("Bez"); }

            public bool IsSerienNrNull() { return IsNull("SerienNr"); }

            public bool IsEventPtrNull() { return IsNull("EventPtr"); }
        }

        public class tblFeiertageDataTable : cDataTable<tblFeiertageRow>
        {
            public tblFeiertageDataTable() : base("tblFeiertage", pBuilder => new tblFeiertageRow(pBuilder))
            {
                // No primary key is set, so names may repeat. Fixed rows use FixDatum, while
                // computed rows set Berechnet and hold an offset in TageNachOstern, as seeded in
                // SD_ApplyDefaults.
                Columns.Add("Name", typeof(string));
                Columns.Add("FixDatum", typeof(DateTime));
                Columns.Add(new DataColumn("Berechnet", typeof(bool)) { DefaultValue = false });
                Columns.Add(new DataColumn("TageNachOstern", typeof(short)) { DefaultValue = 0 });
                // Activ defaults to true, and Berechnet and TageNachOstern default to false and 0,
                // so a row added without them is a fixed, active entry.
                Columns.Add(new DataColumn("Activ", typeof(bool)) { DefaultValue = true });
            }

            public tblFeiertageRow NewtblFeiertageRow() { return (tblFeiertageRow)NewRow(); }

            public void AddtblFeiertageRow(tblFeiertageRow pRow) { Rows.Add(pRow); }

            public tblFeiertageRow AddtblFeiertageRow(string pName, DateTime pFixDatum, bool pBerechnet, short pTageNachOstern, bool pActiv)
            {
                // Values follow the column order Name, FixDatum, Berechnet, TageNachOstern, Activ;
                // the cast relies on the tblFeiertageRow factory.
                return (tblFeiertageRow)Rows.Add(pName, pFixDatum, pBerechnet, pTageNachOstern, pActiv);
            }
        }

        public class tblFeiertageRow : DataRow
        {
            internal tblFeiertageRow(DataRowBuilder pBuilder) : base(pBuilder) { }

            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public DateTime FixDatum { get { return (DateTime)this["FixDatum"]; } set { this["FixDatum"] = value; } }
            public bool Berechnet { get { return (bool)this["Berechnet"]; } set { this["Berechnet"] = value; } }
            public short TageNachOstern { get { return (short)this["TageNachOstern"]; } set { this["TageNachOstern"] = value; } }
            public bool Activ { get { return (bool)this["Activ"]; } set { this["Activ"] = value; } }
        }

        public class tblOptionsDataTable : cDataTable<tblOptionsRow>
        {
            public tblOptionsDataTable() : base("tblOptions", pBuilder => new tblOptionsRow(pBuilder))
            {
                // Every column except GSMExchangeIP, GSMExchangePort and LastNewVersion has a
                // default. The row that SD_ApplyDefaults builds with NewtblOptionsRow is therefore
                // readable apart from those three. LogLevel starts at 1 and the other defaults at
                // 0 or false.
                Columns.Add(new DataColumn("LogLevel", typeof(byte)) { DefaultValue = 1 });
                Columns.Add(new DataColumn("RundungArtAZKommend", typeof(byte)) { DefaultValue = 0 });
                Columns.Add(new DataColumn("RundungArtAZGehend", typeof(byte)) { DefaultValue = 0 });
                Columns.Add(new DataColumn("MaxPause", typeof(int)) { DefaultValue = 0 });
                Columns.Add("GSMExchangeIP", typeof(string));
                Columns.Add("GSMExchangePort", typeof(int));
                Columns.Add(new DataColumn("NoPauseIf2Bookings", typeof(bool)) { DefaultValue = false });
                Columns.Add(new DataColumn("MonatsEndeSaldoNormalStdNull", typeof(bool)) { DefaultValue = false });
                Columns.Add(new DataColumn("JahresEndeKrankSaldo0", typeof(bool)) { DefaultValue = false });
                Columns.Add("LastNewVersion", typeof(string));
            }

            /// <summary>
            /// The table has no key, and nothing here limits it to one row; SD_ApplyDefaults adds a
            /// row only when Count is 0.
            /// </summary>
            public tblOptionsRow NewtblOptionsRow() { return (tblOptionsRow)NewRow(); }

            public void AddtblOptionsRow(tblOptionsRow pRow) { Rows.Add(pRow); }
        }

        public class tblOptionsRow : DataRow
        {
            internal tblOptionsRow(DataRowBuilder pBuilder) : base(pBuilder) { }

            public byte LogLevel { get { return (byte)this["LogLevel"]; } set { this["LogLevel"] = value; } }
            public byte RundungArtAZKommend { get { return (byte)this["RundungArtAZKommend"]; } set { this["RundungArtAZKommend"] = value; } }
            public byte RundungArtAZGehend { get { return (byte)this["RundungArtAZGehend"]; } set { this["RundungArtAZGehend"] = value; } }
            public int MaxPause { get { return (int)this["MaxPause"]; } set { this["MaxPause"] = value; } }
            /// <summary>
            /// GSMExchangeIP and GSMExchangePort start as DBNull and have no null check, so both
            /// getters throw until a value is set.
            /// </summary>
            public string GSMExchangeIP { get { return (string)this["GSMExchangeIP"]; } set { this["GSMExchangeIP"] = value; } }
            public int GSMExchangePort { get { return (int)this["GSMExchangePort"]; } set { this["GSMExchangePort"] = value; } }
            public bool NoPauseIf2Bookings { get { return (bool)this["NoPauseIf2Bookings"]; } set { this["NoPauseIf2Bookings"] = value; } }
            public bool MonatsEndeSaldoNormalStdNull { get { return (bool)this["MonatsEndeSaldoNormalStdNull"]; } set { this["MonatsEndeSaldoNormalStdNull"] = value; } }
            public bool JahresEndeKrankSaldo0 { get { return (bool)this["JahresEndeKrankSaldo0"]; } set { this["JahresEndeKrankSaldo0"] = value; } }
            public string LastNewVersion { get { return (string)this["LastNewVersion"]; } set { this["LastNewVersion"] = value; } }

            /// <summary>
            /// LastNewVersion is the only options column with a null check; test it before reading
            /// the value.
            /// </summary>
            public bool IsLastNewVersionNull() { return IsNull("LastNewVersion"); }
        }
    }
}
