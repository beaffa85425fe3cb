/*
 * WPF page that edits terminals in a grid; adding and deleting stay pending until the host page
 * saves. For a selected Ethernet terminal, the Replace command opens a dialog to set a new IP
 * address. It passes the current address and two serial-number bytes to the dialog. Only on OK
 * does it write the entered address back into the row, and any exception is reported through
 * gf.ShowExc.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BELLEZA
{
    /// <summary>
    /// Terminals anlegen, ändern, löschen (gespeichert über pgStammdaten)
    /// </summary>
    public partial class pgTerminals : Page, iSD_DataGrid, iSD_Delete
    {
        public pgTerminals()
        {
            InitializeComponent();
            dataGrid1.ItemsSource = gv.Stammdaten.tblTerminals;
            // The type column lists every value of eTermTypes.
            colTyp.ItemsSource = Enum.GetValues(typeof(eTermTypes));
        }

        DataGrid iSD_DataGrid.MyDataGrid
        {
            get { return dataGrid1; }
        }

        private void CommandBindingNew_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            gv.Stammdaten.tblTerminals.AddtblTerminalsRow(gv.Stammdaten.tblTerminals.NewtblTerminalsRow());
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

        // Neue IP: nur für ein Ethernet-Terminal
        private void CommandBindingReplace_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when a row is selected and its Typ is Ethernet.
            e.CanExecute = dataGrid1.SelectedIndex >= 0 && ((dsStammdaten.tblTerminalsRow)((DataRowView)dataGrid1.SelectedItem).Row).Typ == (byte)eTermTypes.Ethernet;
        }

        private void CommandBindingReplace_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var lvRow = (dsStammdaten.tblTerminalsRow)((DataRowView)dataGrid1.SelectedItem).Row;
                var lvET = new cEthTerms();
                // Read through the indexer with as, so a database null gives null instead of an
                // exception.
                lvET.IP = lvRow["COM_IP"] as string;
                // Needs at least four characters; a serial number that is not hex makes Convert
                // throw, and the catch reports it.
                if (!lvRow.IsSerienNrNull() && lvRow.SerienNr.Length >= 4)
                {
                    // die letzten vier Hex-Ziffern, High-Byte zuerst
                    ushort lvSN = Convert.ToUInt16(lvRow.SerienNr.Substring(lvRow.SerienNr.Length - 4), 16);
                    // Example: a serial number ending in "12AB" gives 0x12 then 0xAB.
                    lvET.SerienNr[0] = (byte)(lvSN >> 8);
                    lvET.SerienNr[1] = (byte)lvSN;
                }
                var lvdlg = new wndNewIP();
                lvdlg.Owner = Application.Current.MainWindow;
                lvdlg.EthTerm = lvET;
                // The new address is written only on OK and still has to be saved through the host
                // page.
                if (lvdlg.ShowDialog() == true)
                    lvRow.COM_IP = lvdlg.txtNewIP.Text;
            }
            catch (Exception ex) { gf.ShowExc(ex); }
        }
    }
}
