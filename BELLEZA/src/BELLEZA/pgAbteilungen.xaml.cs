/*
 * WPF page that shows the departments in a grid. Editing and creating go through the wAbteilung
 * dialog, and the change is accepted and written to the master data file at once. Deleting only
 * marks the row as deleted and leaves saving to the host page's Save command. The host page calls
 * DoEdit through iSD_Edit on double-click or the Open command.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BELLEZA
{
    /// <summary>
    /// Abteilungen anlegen, ändern, löschen
    /// </summary>
    public partial class pgAbteilungen : Page, iSD_DataGrid, iSD_Edit, iSD_Delete
    {
        public pgAbteilungen()
        {
            InitializeComponent();
            dataGrid1.ItemsSource = gv.Stammdaten.tblAbteilungen;
        }

        DataGrid iSD_DataGrid.MyDataGrid
        {
            get { return dataGrid1; }
        }

        void iSD_Edit.DoEdit()
        {
            // Assumes a selected row; the host page enables Open and double-click only when
            // SelectedIndex is 0 or higher.
            var lvRow = ((DataRowView)dataGrid1.SelectedItem).Row as dsStammdaten.tblAbteilungenRow;
            var lvdlg = new wAbteilung(lvRow);
            lvdlg.Owner = Application.Current.MainWindow;
            if (lvdlg.ShowDialog() == true)
            {
                // Die Umbenennung ändert auch die Mitarbeiter der Abteilung
                gv.Stammdaten.AcceptChanges();
                CodaBib.gf.SaveSerObj(gc.StammdatenDat, gv.Stammdaten, true, false);
            }
        }

        private void CommandBindingNew_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var lvRow = gv.Stammdaten.tblAbteilungen.NewtblAbteilungenRow();
            var lvdlg = new wAbteilung(lvRow);
            lvdlg.Owner = Application.Current.MainWindow;
            if (lvdlg.ShowDialog() == true)
            {
                // The row is added only after OK, so cancelling leaves the table unchanged; the
                // new row is then selected as the last item.
                gv.Stammdaten.tblAbteilungen.AddtblAbteilungenRow(lvRow);
                gv.Stammdaten.tblAbteilungen.AcceptChanges();
                CodaBib.gf.SaveSerObj(gc.StammdatenDat, gv.Stammdaten, true, false);
                dataGrid1.SelectedIndex = dataGrid1.Items.Count - 1;
            }
        }

        private void CommandBindingDelete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = dataGrid1.SelectedIndex >= 0;
        }

        private void CommandBindingDelete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var lvRow = ((DataRowView)dataGrid1.SelectedItem).Row as dsStammdaten.tblAbteilungenRow;
            // Delete only marks the row; it becomes permanent when the host page saves.
            if (MessageBox.Show("Möchten Sie die Abteilung '" + lvRow.Abteilung + "' löschen? Alle Verweise darauf werden ebenfalls zurückgesetzt!", "Frage", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                lvRow.Delete();
        }
    }
}
