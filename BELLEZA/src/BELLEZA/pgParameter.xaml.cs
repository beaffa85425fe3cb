/*
 * Settings page that edits the single row of the options table. Text boxes and check boxes get the
 * table as their data context for binding. The two rounding combo boxes are set and read by hand,
 * because their selected index is the stored rounding byte.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELLEZA {
    public partial class pgParameter : Page {

        public pgParameter() {
            InitializeComponent();

            this.txtMaxPause.DataContext = gv.Stammdaten.tblOptions;
            // Row 0 is read without checks, so the options table must already hold at least one
            // row.
            this.comboBox1.SelectedIndex = (byte)gv.Stammdaten.tblOptions[0]["RundungArtAZKommend"];
            this.comboBox2.SelectedIndex = (byte)gv.Stammdaten.tblOptions[0]["RundungArtAZGehend"];
            this.txtGSMIP.DataContext = gv.Stammdaten.tblOptions;
            this.txtGSMPort.DataContext = gv.Stammdaten.tblOptions;
            this.cbNoPauseIf2Bookings.DataContext = gv.Stammdaten.tblOptions;
            this.cbMonatsEndeSaldoNormalStdNull.DataContext = gv.Stammdaten.tblOptions;
            this.cbJahresEndeKrankSaldo0.DataContext = gv.Stammdaten.tblOptions;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e) {

        }

        private void comboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            gv.Stammdaten.tblOptions[0]["RundungArtAZKommend"] = (byte)this.comboBox1.SelectedIndex;
            // AcceptChanges marks the row unchanged, so the new value no longer shows as a pending
            // edit.
            gv.Stammdaten.tblOptions.AcceptChanges();
        }

        private void comboBox2_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            gv.Stammdaten.tblOptions[0]["RundungArtAZGehend"] = (byte)this.comboBox2.SelectedIndex;
            gv.Stammdaten.tblOptions.AcceptChanges();
        }


    }

}
