/*
 * Holds report data in three unrelated tables: a heading table with a title and a from/to period,
 * a year table with rows by VorNachName, Jahr and Monat, and a day table with rows by VorNachName
 * and Tag. Each table subclasses cDataTable and pairs with a row class whose properties read and
 * write columns by name. Rows are built with the Add methods, whose argument order follows the
 * column order. No relation links the tables, so the filling code alone keeps them consistent.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace BELLEZA
{
    /// <summary>
    /// Daten der Berichte (Woche, Monat, Jahr); die Tabellennamen sind die Datenquellen der Berichte
    /// </summary>
    [Serializable]
    public class dsAuswertung : DataSet
    {
        private tblAllgemeinDataTable _tblAllgemein;
        private tblJahrDataTable _tblJahr;
        private tblWMDataTable _tblWM;

        public dsAuswertung()
        {
            InitClass();
        }

        /// <summary>
        /// Used when a serialized set is read back. The false argument keeps the base from building
        /// its own schema, so InitClass must create the typed tables before GetSerializationData
        /// fills them.
        /// </summary>
        protected dsAuswertung(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
            InitClass();
            GetSerializationData(info, context);
        }

        /// <summary>
        /// Creates and registers the three tables. The typed fields keep references, so the
        /// properties below need no lookup by name.
        /// </summary>
        private void InitClass()
        {
            DataSetName = "dsAuswertung";
            _tblAllgemein = new tblAllgemeinDataTable();
            Tables.Add(_tblAllgemein);
            _tblJahr = new tblJahrDataTable();
            Tables.Add(_tblJahr);
            _tblWM = new tblWMDataTable();
            Tables.Add(_tblWM);
        }

        public tblAllgemeinDataTable tblAllgemein { get { return _tblAllgemein; } }

        public tblJahrDataTable tblJahr { get { return _tblJahr; } }

        public tblWMDataTable tblWM { get { return _tblWM; } }

        public class tblAllgemeinDataTable : cDataTable<tblAllgemeinRow>
        {
            /// <summary>
            /// Columns are added in the order that Rows.Add(values) fills them. No primary key is
            /// set, so duplicate rows are accepted.
            /// </summary>
            public tblAllgemeinDataTable() : base("tblAllgemein", pBuilder => new tblAllgemeinRow(pBuilder))
            {
                Columns.Add("Titel", typeof(string));
                Columns.Add("AuswertungVon", typeof(DateTime));
                Columns.Add("AuswertungBis", typeof(DateTime));
            }

            /// <summary>
            /// Returns a detached row with the table's schema; the row joins the table only through
            /// AddtblAllgemeinRow.
            /// </summary>
            public tblAllgemeinRow NewtblAllgemeinRow() { return (tblAllgemeinRow)NewRow(); }

            public void AddtblAllgemeinRow(tblAllgemeinRow pRow) { Rows.Add(pRow); }

            public tblAllgemeinRow AddtblAllgemeinRow(string pTitel, DateTime pAuswertungVon, DateTime pAuswertungBis)
            {
                // Values map to columns by position, so Titel, AuswertungVon and AuswertungBis
                // must stay in this order. The cast works because the factory passed to cDataTable
                // builds tblAllgemeinRow.
                return (tblAllgemeinRow)Rows.Add(pTitel, pAuswertungVon, pAuswertungBis);
            }
        }

        /// <summary>
        /// Getters cast the stored value directly, so reading a column that still holds DBNull
        /// throws InvalidCastException; set every column before reading it.
        /// </summary>
        public class tblAllgemeinRow : DataRow
        {
            internal tblAllgemeinRow(DataRowBuilder pBuilder) : base(pBuilder) { }

            public string Titel { get { return (string)this["Titel"]; } set { this["Titel"] = value; } }
            public DateTime AuswertungVon { get { return (DateTime)this["AuswertungVon"]; } set { this["AuswertungVon"] = value; } }
            public DateTime AuswertungBis { get { return (DateTime)this["AuswertungBis"]; } set { this["AuswertungBis"] = value; } }
        }

        public class tblJahrDataTable : cDataTable<tblJahrRow>
        {
            /// <summary>
            /// Hour, balance and Krank values are ints, while Monat holds text rather than a month
            /// number.
            /// </summary>
            public tblJahrDataTable() : base("tblJahr", pBuilder => new tblJahrRow(pBuilder))
            {
                Columns.Add("VorNachName", typeof(string));
                Columns.Add("Jahr", typeof(int));
                Columns.Add("Monat", typeof(string));
                Columns.Add("NormalStd", typeof(int));
                Columns.Add("UeberStd", typeof(int));
                Columns.Add("Arbeitszeit", typeof(int));
                Columns.Add("SaldoNorm", typeof(int));
                Columns.Add("SaldoUeberstd", typeof(int));
                Columns.Add("Krank", typeof(int));
            }

            /// <summary>
            /// Creation and insertion are separate so that columns can be set in between. Rows.Add
            /// rejects a row that already belongs to a table.
            /// </summary>
            public tblJahrRow NewtblJahrRow() { return (tblJahrRow)NewRow(); }

            public void AddtblJahrRow(tblJahrRow pRow) { Rows.Add(pRow); }

            public tblJahrRow AddtblJahrRow(string pVorNachName, int pJahr, string pMonat, int pNormalStd, int pUeberStd, int pArbeitszeit, int pSaldoNorm, int pSaldoUeberstd, int pKrank)
            {
                // Takes nine values in column order. A value that cannot convert to its column
                // type, such as "abc" for Jahr, makes Rows.Add throw an ArgumentException.
                return (tblJahrRow)Rows.Add(pVorNachName, pJahr, pMonat, pNormalStd, pUeberStd, pArbeitszeit, pSaldoNorm, pSaldoUeberstd, pKrank);
            }
        }

        public class tblJahrRow : DataRow
        {
            internal tblJahrRow(DataRowBuilder pBuilder) : base(pBuilder) { }

            public string VorNachName { get { return (string)this["VorNachName"]; } set { this["VorNachName"] = value; } }
            public int Jahr { get { return (int)this["Jahr"]; } set { this["Jahr"] = value; } }
            public string Monat { get { return (string)this["Monat"]; } set { this["Monat"] = value; } }
            public int NormalStd { get { return (int)this["NormalStd"]; } set { this["NormalStd"] = value; } }
            public int UeberStd { get { return (int)this["UeberStd"]; } set { this["UeberStd"] = value; } }
            public int Arbeitszeit { get { return (int)this["Arbeitszeit"]; } set { this["Arbeitszeit"] = value; } }
            public int SaldoNorm { get { return (int)this["SaldoNorm"]; } set { this["SaldoNorm"] = value; } }
            public int SaldoUeberstd { get { return (int)this["SaldoUeberstd"]; } set { this["SaldoUeberstd"] = value; } }
            public int Krank { get { return (int)this["Krank"]; } set { this["Krank"] = value; } }
        }

        public class tblWMDataTable : cDataTable<tblWMRow>
        {
            /// <summary>
            /// ID is an ordinary column with no key or uniqueness, so several rows may share it.
            /// SaldoUrlaub is the only double; all other figures are ints.
            /// </summary>
            public tblWMDataTable() : base("tblWM", pBuilder => new tblWMRow(pBuilder))
            {
                Columns.Add("ID", typeof(int));
                Columns.Add("VorNachName", typeof(string));
                Columns.Add("Tag", typeof(DateTime));
                Columns.Add("NormalStd", typeof(int));
                Columns.Add("UeberStd", typeof(int));
                Columns.Add("Arbeitszeit", typeof(int));
                Columns.Add("Pause", typeof(int));
                Columns.Add("SaldoNorm", typeof(int));
                Columns.Add("SaldoUeberstd", typeof(int));
                Columns.Add("Krank", typeof(int));
                Columns.Add("Kommen", typeof(string));
                Columns.Add("Gehen", typeof(string));
                Columns.Add("SaldoUrlaub", typeof(double));
                Columns.Add("SaldoKrank", typeof(int));
            }

            public tblWMRow NewtblWMRow() { return (tblWMRow)NewRow(); }

            public void AddtblWMRow(tblWMRow pRow) { Rows.Add(pRow); }

            public tblWMRow AddtblWMRow(int pID, string pVorNachName, DateTime pTag, int pNormalStd, int pUeberStd, int pArbeitszeit, int pPause, int pSaldoNorm, int pSaldoUeberstd, int pKrank, string pKommen, string pGehen, double pSaldoUrlaub, int pSaldoKrank)
            {
                // Takes fourteen values in column order. The cast relies on the tblWMRow factory
                // given to cDataTable.
                return (tblWMRow)Rows.Add(pID, pVorNachName, pTag, pNormalStd, pUeberStd, pArbeitszeit, pPause, pSaldoNorm, pSaldoUeberstd, pKrank, pKommen, pGehen, pSaldoUrlaub, pSaldoKrank);
            }
        }

        /// <summary>
        /// Only Kommen and Gehen have null checks. Call IsKommenNull or IsGehenNull before reading
        /// them, because the getters throw on DBNull.
        /// </summary>
        public class tblWMRow : DataRow
        {
            internal tblWMRow(DataRowBuilder pBuilder) : base(pBuilder) { }

            public int ID { get { return (int)this["ID"]; } set { this["ID"] = value; } }
            public string VorNachName { get { return (string)this["VorNachName"]; } set { this["VorNachName"] = value; } }
            public DateTime Tag { get { return (DateTime)this["Tag"]; } set { this["Tag"] = value; } }
            public int NormalStd { get { return (int)this["NormalStd"]; } set { this["NormalStd"] = value; } }
            public int UeberStd { get { return (int)this["UeberStd"]; } set { this["UeberStd"] = value; } }
            public int Arbeitszeit { get { return (int)this["Arbeitszeit"]; } set { this["Arbeitszeit"] = value; } }
            public int Pause { get { return (int)this["Pause"]; } set { this["Pause"] = value; } }
            public int SaldoNorm { get { return (int)this["SaldoNorm"]; } set { this["SaldoNorm"] = value; } }
            public int SaldoUeberstd { get { return (int)this["SaldoUeberstd"]; } set { this["SaldoUeberstd"] = value; } }
            public int Krank { get { return (int)this["Krank"]; } set { this["Krank"] = value; } }
            public string Kommen { get { return (string)this["Kommen"]; } set { this["Kommen"] = value; } }
            public string Gehen { get { return (string)this["Gehen"]; } set { this["Gehen"] = value; } }
            public double SaldoUrlaub { get { return (double)this["SaldoUrlaub"]; } set { this["SaldoUrlaub"] = value; } }
            public int SaldoKrank { get { return (int)this["SaldoKrank"]; } set { this["SaldoKrank"] = value; } }

            public bool IsKommenNull() { return IsNull("Kommen"); }

            /// <summary>
            /// Writes DBNull, after which IsKommenNull returns true and the Kommen getter throws.
            /// </summary>
            public void SetKommenNull() { this["Kommen"] = DBNull.Value; }

            public bool IsGehenNull() { return IsNull("Gehen"); }

            public void SetGehenNull() { this["Gehen"] = DBNull.Value; }
        }
    }
}
