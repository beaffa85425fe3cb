/*
 * Host page for the master data sub-pages. It opens the page type stored in each checked button,
 * shows the delete button only for pages that support deleting, and hooks double-click to editing
 * on pages that have both a grid and an edit dialog. Save accepts and serializes the whole master
 * data set. Undo rejects all pending changes and then passes Undo on to the shown page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace BELLEZA
{
    /// <summary>
    /// Stammdaten: zeigt die Unterseiten und speichert ihre Änderungen
    /// </summary>
    public partial class pgStammdaten : Page
    {
        public pgStammdaten()
        {
            InitializeComponent();
        }

        private void ccSDButton_Checked(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds a page type, and a new instance is created on every check.
            frmPage.Navigate(Activator.CreateInstance((Type)((ccSDButton)sender).Tag));
        }

        private void frmPage_Navigated(object sender, NavigationEventArgs e)
        {
            // Runs after each navigation, so the button follows whichever page is now shown.
            btnLoeschen.Visibility = e.Content is iSD_Delete ? Visibility.Visible : Visibility.Collapsed;
            // The handler is removed before it is added, so returning to the same grid still
            // leaves only one handler.
            if (e.Content is iSD_Edit && e.Content is iSD_DataGrid)
            {
                ((iSD_DataGrid)e.Content).MyDataGrid.MouseDoubleClick -= MyDataGrid_MouseDoubleClick;
                ((iSD_DataGrid)e.Content).MyDataGrid.MouseDoubleClick += MyDataGrid_MouseDoubleClick;
            }
            // Forces WPF to query CanExecute again, because the available commands change with the
            // page.
            CommandManager.InvalidateRequerySuggested();
        }

        private void MyDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (((DataGrid)sender).SelectedIndex >= 0)
                ((iSD_Edit)frmPage.Content).DoEdit();
        }

        private void CommandBindingOpen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            iSD_DataGrid lvDG = frmPage.Content as iSD_DataGrid;
            e.CanExecute = frmPage.Content is iSD_Edit && lvDG != null && lvDG.MyDataGrid.SelectedIndex >= 0;
        }

        private void CommandBindingOpen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ((iSD_Edit)frmPage.Content).DoEdit();
        }

        private void CommandBindingHasChanges_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = gv.Stammdaten.HasChanges();
        }

        private void CommandBindingSave_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // All pending row states are accepted before writing, so afterwards HasChanges is
            // false and Save is disabled.
            gv.Stammdaten.AcceptChanges();
            CodaBib.gf.SaveSerObj(gc.StammdatenDat, gv.Stammdaten, true, false);
        }

        private void CommandBindingUndo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Restores every table of the master data set, not only the one on the shown page.
            gv.Stammdaten.RejectChanges();
            // Die Seite frischt ihre Anzeige auf (pgTransponder); kommt Undo hierher zurück, ist HasChanges falsch und es endet
            ApplicationCommands.Undo.Execute(null, frmPage.Content as IInputElement);
        }
    }
}
