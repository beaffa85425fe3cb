/*
 * Base of the typed tables: each subclass passes its name and a row factory, so NewRow and
 * Rows.Add build its own row class. GetRowType lets row arrays returned by relations be cast to
 * that class.
 */
using System;
using System.Data;

namespace BELLEZA
{
    /// <summary>
    /// Gemeinsame Basis der typisierten Tabellen: erzeugt die typisierten Zeilen
    /// </summary>
    public class cDataTable<TRow> : TypedTableBase<TRow> where TRow : DataRow
    {
        private readonly Func<DataRowBuilder, TRow> _NewRow;

        protected cDataTable(string pTableName, Func<DataRowBuilder, TRow> pNewRow)
        {
            TableName = pTableName;
            _NewRow = pNewRow;
        }

        public int Count { get { return Rows.Count; } }

        public TRow this[int pIndex] { get { return (TRow)Rows[pIndex]; } }

        protected override DataRow NewRowFromBuilder(DataRowBuilder pBuilder) { return _NewRow(pBuilder); }

        protected override Type GetRowType() { return typeof(TRow); }
    }
}
