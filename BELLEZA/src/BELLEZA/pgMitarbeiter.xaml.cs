/*
 * WPF page that edits employees directly in a grid. Its lookup columns draw from departments, time
 * schemas and transponders. Adding and deleting change the table at once, and these changes stay
 * pending until the host page saves or undoes them.
 */
using System.Data;
using System.Windows.Controls;
using System.Windows.Input;

namespace BELLEZA
{
    /// <summary>
    /// Mitarbeiter anlegen, ändern, löschen (gespeichert über pgStammdaten)
    /// </summary>
    public partial class pgMitarbeiter : Page, iSD_DataGrid, iSD_Delete
    {
        public pgMitarbeiter()
        {
            InitializeComponent();
            dataGrid1.ItemsSource = gv.Stammdaten.tblMitarbeiter;
            // The combo columns are bound to the master data tables, so they list the rows
            // currently in those tables.
            colAbteilung.ItemsSource = gv.Stammdaten.tblAbteilungen;
            colZeitschema.ItemsSource = gv.Stammdaten.tblZeitschemas;
            colTransponder.ItemsSource = gv.Stammdaten.tblTransponder;
        }

        DataGrid iSD_DataGrid.MyDataGrid
        {
            get { return dataGrid1; }
        }

        private void CommandBindingNew_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Adds an empty row right away and selects it, so it can be filled in within the grid.
            gv.Stammdaten.tblMitarbeiter.AddtblMitarbeiterRow(gv.Stammdaten.tblMitarbeiter.NewtblMitarbeiterRow());
            dataGrid1.SelectedIndex = dataGrid1.Items.Count - 1;
        }

        private void CommandBindingDelete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = dataGrid1.SelectedIndex >= 0;
        }

        private void CommandBindingDelete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ((DataRowView)dataGrid1.SelectedItem).Row.Delete();
        }
    }
}
