/*
 * A page listing the holidays from gv.Stammdaten.tblFeiertage. Editing and creating go through the
 * wFeiertag dialog. Every confirmed change is accepted and saved by serializing the whole master
 * data to gc.StammdatenDat.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CodaBib;

namespace BELLEZA
{
  /// <summary>
  /// Interaction logic for pgFeiertage.xaml
  /// </summary>
  public partial class pgFeiertage : Page, iSD_DataGrid, iSD_Edit
  {
    public pgFeiertage()
    {
      this.InitializeComponent();
      dataGrid1.ItemsSource = gv.Stammdaten.tblFeiertage;
    }

    DataGrid iSD_DataGrid.MyDataGrid { get { return dataGrid1; } }

    /// <summary>
    /// The dialog edits the selected row in place. Cancelling reverts that row with RejectChanges,
    /// and confirming accepts all pending changes in the table before saving.
    /// </summary>
    void iSD_Edit.DoEdit()
    {
      var lvRow = ((System.Data.DataRowView)dataGrid1.SelectedItem).Row as dsStammdaten.tblFeiertageRow;
      var lvdlg = new wFeiertag(lvRow);
      lvdlg.Owner = Application.Current.MainWindow;
      if (lvdlg.ShowDialog() == true)
      {
        gv.Stammdaten.tblFeiertage.AcceptChanges();
        CodaBib.gf.SaveSerObj(gc.StammdatenDat, gv.Stammdaten);
      }
      else lvRow.RejectChanges();
    }

    /// <summary>
    /// The new row stays detached until the dialog is confirmed, so cancelling leaves the table
    /// unchanged. After saving, the new last grid item is selected.
    /// </summary>
    private void CommandBinding_NewExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      var lvRow = gv.Stammdaten.tblFeiertage.NewtblFeiertageRow();
      var lvdlg = new wFeiertag(lvRow);
      lvdlg.Owner = Application.Current.MainWindow;
      if (lvdlg.ShowDialog() == true)
      {
        gv.Stammdaten.tblFeiertage.AddtblFeiertageRow(lvRow);
        gv.Stammdaten.tblFeiertage.AcceptChanges();
        CodaBib.gf.SaveSerObj(gc.StammdatenDat, gv.Stammdaten);
        dataGrid1.SelectedIndex = dataGrid1.Items.Count - 1;
      }
    }
  }
}
