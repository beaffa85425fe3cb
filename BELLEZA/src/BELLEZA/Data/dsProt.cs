/*
 * Holds the booking log as one table of events. Each event is keyed by an auto-numbered ID and
 * carries LeserID, TransponderNr, BuchungsDatum, BuchungsArt, BuchungsArtZeit, MitID and ZFID. New
 * events get their ID from the column itself, and FindByID looks one up by that key.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace BELLEZA
{
    /// <summary>
    /// Protokolldaten (Prot.dat): die Buchungen
    /// </summary>
    [Serializable]
    public class dsProt : DataSet
    {
        private tblEventsDataTable _tblEvents;

        public dsProt()
        {
            InitClass();
        }

        protected dsProt(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
            InitClass();
            GetSerializationData(info, context);
        }

        private void InitClass()
        {
            DataSetName = "dsProt";
            _tblEvents = new tblEventsDataTable();
            Tables.Add(_tblEvents);
        }

        public tblEventsDataTable tblEvents { get { return _tblEvents; } }

        public class tblEventsDataTable : cDataTable<tblEventsRow>
        {
            public tblEventsDataTable() : base("tblEvents", pBuilder => new tblEventsRow(pBuilder))
            {
                // Numbered from 1 in steps of 1 and also the primary key, so IDs stay unique; for
                // example, the first three rows added to an empty table get 1, 2 and 3.
                Columns.Add(new DataColumn("ID", typeof(int)) { AutoIncrement = true, AutoIncrementSeed = 1, AutoIncrementStep = 1 });
                Columns.Add("LeserID", typeof(int));
                Columns.Add("TransponderNr", typeof(string));
                Columns.Add("BuchungsDatum", typeof(DateTime));
                Columns.Add("BuchungsArt", typeof(byte));
                Columns.Add("BuchungsArtZeit", typeof(int));
                Columns.Add("MitID", typeof(int));
                Columns.Add("ZFID", typeof(int));
                PrimaryKey = new DataColumn[] { Columns["ID"] };
            }

            /// <summary>
            /// The detached row already holds its next auto ID, so a row created here and then
            /// discarded still uses up that number. It joins the table only through
            /// AddtblEventsRow.
            /// </summary>
            public tblEventsRow NewtblEventsRow() { return (tblEventsRow)NewRow(); }

            public void AddtblEventsRow(tblEventsRow pRow) { Rows.Add(pRow); }

            public tblEventsRow AddtblEventsRow(int pLeserID, string pTransponderNr, DateTime pBuchungsDatum, byte pBuchungsArt, int pBuchungsArtZeit, int pMitID, int pZFID)
            {
                // Null in the ID slot lets the auto-increment column assign the next number; the
                // remaining values follow column order.
                return (tblEventsRow)Rows.Add(null, pLeserID, pTransponderNr, pBuchungsDatum, pBuchungsArt, pBuchungsArtZeit, pMitID, pZFID);
            }

            /// <summary>
            /// Searches the primary key and returns null when no row has that ID.
            /// </summary>
            public tblEventsRow FindByID(int pID) { return (tblEventsRow)Rows.Find(pID); }
        }

        public class tblEventsRow : DataRow
        {
            internal tblEventsRow(DataRowBuilder pBuilder) : base(pBuilder) { }

            public int ID { get { return (int)this["ID"]; } set { this["ID"] = value; } }
            public int LeserID { get { return (int)this["LeserID"]; } set { this["LeserID"] = value; } }
            public string TransponderNr { get { return (string)this["TransponderNr"]; } set { this["TransponderNr"] = value; } }
            public DateTime BuchungsDatum { get { return (DateTime)this["BuchungsDatum"]; } set { this["BuchungsDatum"] = value; } }
            public byte BuchungsArt { get { return (byte)this["BuchungsArt"]; } set { this["BuchungsArt"] = value; } }
            public int BuchungsArtZeit { get { return (int)this["BuchungsArtZeit"]; } set { this["BuchungsArtZeit"] = value; } }
            public int MitID { get { return (int)this["MitID"]; } set { this["MitID"] = value; } }
            public int ZFID { get { return (int)this["ZFID"]; } set { this["ZFID"] = value; } }

            /// <summary>
            /// BuchungsArtZeit is the only column with a null check. Its getter throws
            /// InvalidCastException on DBNull, so test this first.
            /// </summary>
            public bool IsBuchungsArtZeitNull() { return IsNull("BuchungsArtZeit"); }
        }
    }
}
