/*
 * Holds the bookings page as a two-level set: tblBuchungen1 has one row per ID with Tag,
 * WochenTag, Info and time figures. tblBuchungen2 holds detail rows that point to a tblBuchungen1
 * row through the same ID. A relation joins the two tables, so detail rows are reached with
 * GettblBuchungen2Rows, and a detail row can be added only once its parent ID exists. Typed row
 * properties cast column values directly, so unset columns throw when read.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace BELLEZA
{
    /// <summary>
    /// Tabelle der Seite Buchungen (gefüllt von cBuchungen_CalcTable)
    /// </summary>
    [Serializable]
    public class dsBuchungen : DataSet
    {
        private tblBuchungen1DataTable _tblBuchungen1;
        private tblBuchungen2DataTable _tblBuchungen2;

        public dsBuchungen()
        {
            InitClass();
        }

        /// <summary>
        /// InitClass builds the tables and the relation before GetSerializationData loads the
        /// stored rows, so those rows land in the typed tables.
        /// </summary>
        protected dsBuchungen(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
            InitClass();
            GetSerializationData(info, context);
        }

        private void InitClass()
        {
            DataSetName = "dsBuchungen";
            _tblBuchungen1 = new tblBuchungen1DataTable();
            Tables.Add(_tblBuchungen1);
            _tblBuchungen2 = new tblBuchungen2DataTable();
            Tables.Add(_tblBuchungen2);
            // Relations.Add on two columns creates a unique constraint on tblBuchungen1.ID and a
            // foreign key on tblBuchungen2.ID. While constraints are on, a detail row whose ID has
            // no parent throws. Deleting or renumbering a parent cascades to its details, which is
            // the default rule.
            Relations.Add("tblBuchungen1_tblBuchungen2", _tblBuchungen1.Columns["ID"], _tblBuchungen2.Columns["ID"]);
        }

        public tblBuchungen1DataTable tblBuchungen1 { get { return _tblBuchungen1; } }

        public tblBuchungen2DataTable tblBuchungen2 { get { return _tblBuchungen2; } }

        public class tblBuchungen1DataTable : cDataTable<tblBuchungen1Row>
        {
            public tblBuchungen1DataTable() : base("tblBuchungen1", pBuilder => new tblBuchungen1Row(pBuilder))
            {
                Columns.Add("ID", typeof(int));
                Columns.Add("Tag", typeof(DateTime));
                Columns.Add("WochenTag", typeof(byte));
                Columns.Add("Info", typeof(string));
                Columns.Add("NormalStd", typeof(int));
                Columns.Add("UeberStd", typeof(int));
                Columns.Add("Arbeitszeit", typeof(int));
                Columns.Add("Pause", typeof(int));
                Columns.Add("SaldoNorm", typeof(int));
                Columns.Add("SaldoUeberstd", typeof(int));
                Columns.Add("Krank", typeof(int));
                // ID is the primary key, so a second row with the same ID throws
                // ConstraintException and a null ID is rejected.
                PrimaryKey = new DataColumn[] { Columns["ID"] };
            }

            /// <summary>
            /// Gives a detached row; set at least ID before adding it, because the key column does
            /// not allow null.
            /// </summary>
            public tblBuchungen1Row NewtblBuchungen1Row() { return (tblBuchungen1Row)NewRow(); }

            public void AddtblBuchungen1Row(tblBuchungen1Row pRow) { Rows.Add(pRow); }

            public tblBuchungen1Row AddtblBuchungen1Row(int pID, DateTime pTag, byte pWochenTag, string pInfo, int pNormalStd, int pUeberStd, int pArbeitszeit, int pPause, int pSaldoNorm, int pSaldoUeberstd, int pKrank)
            {
                // Takes eleven values in column order; the ID must not already be in the table.
                return (tblBuchungen1Row)Rows.Add(pID, pTag, pWochenTag, pInfo, pNormalStd, pUeberStd, pArbeitszeit, pPause, pSaldoNorm, pSaldoUeberstd, pKrank);
            }
        }

        public class tblBuchungen1Row : DataRow
        {
            internal tblBuchungen1Row(DataRowBuilder pBuilder) : base(pBuilder) { }

            public int ID { get { return (int)this["ID"]; } set { this["ID"] = value; } }
            public DateTime Tag { get { return (DateTime)this["Tag"]; } set { this["Tag"] = value; } }
            public byte WochenTag { get { return (byte)this["WochenTag"]; } set { this["WochenTag"] = value; } }
            public string Info { get { return (string)this["Info"]; } set { this["Info"] = value; } }
            public int NormalStd { get { return (int)this["NormalStd"]; } set { this["NormalStd"] = value; } }
            public int UeberStd { get { return (int)this["UeberStd"]; } set { this["UeberStd"] = value; } }
            public int Arbeitszeit { get { return (int)this["Arbeitszeit"]; } set { this["Arbeitszeit"] = value; } }
            public int Pause { get { return (int)this["Pause"]; } set { this["Pause"] = value; } }
            public int SaldoNorm { get { return (int)this["SaldoNorm"]; } set { this["SaldoNorm"] = value; } }
            public int SaldoUeberstd { get { return (int)this["SaldoUeberstd"]; } set { this["SaldoUeberstd"] = value; } }
            public int Krank { get { return (int)this["Krank"]; } set { this["Krank"] = value; } }

            /// <summary>
            /// Returns the detail rows whose ID equals this row's ID, or an empty array if there
            /// are none. The array cast works because cDataTable reports tblBuchungen2Row as the
            /// row type.
            /// </summary>
            public tblBuchungen2Row[] GettblBuchungen2Rows() { return (tblBuchungen2Row[])GetChildRows(Table.ChildRelations["tblBuchungen1_tblBuchungen2"]); }
        }

        public class tblBuchungen2DataTable : cDataTable<tblBuchungen2Row>
        {
            public tblBuchungen2DataTable() : base("tblBuchungen2", pBuilder => new tblBuchungen2Row(pBuilder))
            {
                // ID here is not a key: many detail rows share their parent's ID, and no primary
                // key is set.
                Columns.Add("ID", typeof(int));
                Columns.Add("EventID", typeof(int));
                Columns.Add("BuchungsArt", typeof(byte));
                Columns.Add("Info", typeof(string));
                Columns.Add("Zeit", typeof(string));
                Columns.Add("LeserID", typeof(int));
                Columns.Add("ZFID", typeof(int));
                Columns.Add("BuchungsArtZeit", typeof(int));
            }

            public tblBuchungen2Row NewtblBuchungen2Row() { return (tblBuchungen2Row)NewRow(); }

            public void AddtblBuchungen2Row(tblBuchungen2Row pRow) { Rows.Add(pRow); }

            public tblBuchungen2Row AddtblBuchungen2Row(tblBuchungen1Row pParentRow, int pEventID, byte pBuchungsArt, string pInfo, string pZeit, int pLeserID, int pZFID, int pBuchungsArtZeit)
            {
                // Copies pParentRow's ID into the new row, so the parent must already be in
                // tblBuchungen1 or the foreign key throws. The other values follow column order.
                return (tblBuchungen2Row)Rows.Add(pParentRow["ID"], pEventID, pBuchungsArt, pInfo, pZeit, pLeserID, pZFID, pBuchungsArtZeit);
            }
        }

        public class tblBuchungen2Row : DataRow
        {
            internal tblBuchungen2Row(DataRowBuilder pBuilder) : base(pBuilder) { }

            public int ID { get { return (int)this["ID"]; } set { this["ID"] = value; } }
            public int EventID { get { return (int)this["EventID"]; } set { this["EventID"] = value; } }
            public byte BuchungsArt { get { return (byte)this["BuchungsArt"]; } set { this["BuchungsArt"] = value; } }
            public string Info { get { return (string)this["Info"]; } set { this["Info"] = value; } }
            public string Zeit { get { return (string)this["Zeit"]; } set { this["Zeit"] = value; } }
            public int LeserID { get { return (int)this["LeserID"]; } set { this["LeserID"] = value; } }
            public int ZFID { get { return (int)this["ZFID"]; } set { this["ZFID"] = value; } }
            public int BuchungsArtZeit { get { return (int)this["BuchungsArtZeit"]; } set { this["BuchungsArtZeit"] = value; } }

            /// <summary>
            /// BuchungsArtZeit is the only column with a null check; read it only after this
            /// returns false, because the getter throws on DBNull.
            /// </summary>
            public bool IsBuchungsArtZeitNull() { return IsNull("BuchungsArtZeit"); }
        }
    }
}
