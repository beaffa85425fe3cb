/*
 * Shows the time schemas from the shared master data in a grid and handles the new, edit and
 * delete commands for them. For a new schema, a schema row and eight linked day rows are built but
 * not attached to any table, then passed to the wZeitschema dialog. Only if the dialog returns
 * true are they added, all changes accepted and the whole master data set saved to file. Edit
 * opens the same dialog on the selected row and its related day rows. Errors are shown through
 * gf.ShowExc.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using CodaBib;
using System.Windows.Input;

namespace BELLEZA
{
    public partial class pgZeitschema : Page, iSD_DataGrid, iSD_Edit, iSD_Delete
    {
        public pgZeitschema()
        {
            InitializeComponent();

            dataGrid1.ItemsSource = gv.Stammdaten.tblZeitschemas;
        }

        private void CommandBindingNew_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                dsStammdaten.tblZeitschemasRow row = gv.Stammdaten.tblZeitschemas.NewtblZeitschemasRow();
                dsStammdaten.tblZS_TagRow[] ds = new dsStammdaten.tblZS_TagRow[8];
                // Columns 3 to 10 of the schema row each give one day row its TagID, and i - 3
                // maps them to slots 0 to 7, so column 3 fills ds[0].
                for (byte i = 3; i < 11; i++)
                {
                    dsStammdaten.tblZS_TagRow r = gv.Stammdaten.tblZS_Tag.NewtblZS_TagRow();
                    r.ID = row.ID;
                    r.TagID = (int)row[i];
                    ds[i - 3] = r;
                }

                wZeitschema w = new wZeitschema(row, ds, true);
                w.Owner = Application.Current.MainWindow;
                if (w.ShowDialog().GetValueOrDefault())
                {
                    // The rows are attached only after confirmation, so a cancelled dialog leaves
                    // the tables unchanged.
                    gv.Stammdaten.tblZeitschemas.AddtblZeitschemasRow(row);

                    for (int i = 0; i < ds.Length; i++)
                        gv.Stammdaten.tblZS_Tag.AddtblZS_TagRow(ds[i]);
                    
                    // Every pending change in the master data is accepted before the save, not
                    // only the new rows.
                    gv.Stammdaten.AcceptChanges();
                    CodaBib.gf.SaveSerObj(gc.StammdatenDat, gv.Stammdaten, true, false);
                    dataGrid1.SelectedIndex = dataGrid1.Items.Count - 1;
                }
            }
            catch (Exception ex) { gf.ShowExc(ex); }
        }

        DataGrid iSD_DataGrid.MyDataGrid
        {
            get { return dataGrid1; }
        }

        void iSD_Edit.DoEdit()
        {
            if (dataGrid1.SelectedIndex >= 0)
            {
                try
                {
                    // Grid items are DataRowView wrappers, so the typed row is reached through
                    // Row.
                    dsStammdaten.tblZeitschemasRow tr = (dsStammdaten.tblZeitschemasRow)(((System.Data.DataRowView)dataGrid1.SelectedItem).Row);
                    dsStammdaten.tblZS_TagRow[] ds = tr.GettblZS_TagRowsByFK_tblZeitschemas_tblZS_Tag();
                    wZeitschema w = new wZeitschema(tr, ds, false);
                    w.Owner = Application.Current.MainWindow;
                    w.ShowDialog();
                }
                catch (Exception ex) { gf.ShowExc(ex); }
            }
        }

        /// <summary>
        /// Delete is enabled only while a grid row is selected.
        /// </summary>
        private void CommandBindingDelete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        { e.CanExecute = (dataGrid1.SelectedIndex >= 0); }

        private void CommandBindingDelete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (dataGrid1.SelectedIndex >= 0)
            {
                try
                {
                    if (dataGrid1.SelectedItem != null)
                    {
                        dsStammdaten.tblZeitschemasRow tr = (dsStammdaten.tblZeitschemasRow)(((System.Data.DataRowView)dataGrid1.SelectedItem).Row);
                        if (MessageBox.Show("Möchten Sie das Zeitschema '" + tr.Bezeichnung + "' löschen? Alle Verweise darauf werden ebenfalls zurückgesetzt!", "Frage", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                            tr.Delete();
                    }
                }
                catch (Exception ex) { gf.ShowExc(ex); }
            }
        }
    }
}
