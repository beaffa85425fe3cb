/*
 * Dialog editing one tblFeiertageRow through bindings on its DataContext; Save closes it with
 * DialogResult true only once the name box is non-empty and txtName, txtFixDatum and
 * txtTageNachOstern have no validation errors, else it shows the first problem and stays open.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BELLEZA
{
    /// <summary>
    /// Interaction logic for wFeiertag.xaml
    /// </summary>
    public partial class wFeiertag : Window
    {
        dsStammdaten.tblFeiertageRow _Row;

        public wFeiertag(dsStammdaten.tblFeiertageRow pRow)
        {
            InitializeComponent();

            _Row = pRow;
            DataContext = _Row;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each failed check throws, so the catch shows its message via gf.ShowExc and the
                // window stays open.
                if (txtName.Text.Length < 1)
                    throw new Exception("Bitte Namen eingeben.");
                if (Validation.GetHasError(txtName))
                    throw new Exception((string)Validation.GetErrors(txtName)[0].ErrorContent);
                if (Validation.GetHasError(txtFixDatum))
                    throw new Exception((string)Validation.GetErrors(txtFixDatum)[0].ErrorContent);
                if (Validation.GetHasError(txtTageNachOstern))
                    throw new Exception((string)Validation.GetErrors(txtTageNachOstern)[0].ErrorContent);

                DialogResult = true;
                Close();
            }
            catch (Exception exc)
            {
                gf.ShowExc(exc);
            }
        }

        /// <summary>
        /// Focus is set on Loaded so typing starts in the name box.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtName.Focus();
        }
    }

}
