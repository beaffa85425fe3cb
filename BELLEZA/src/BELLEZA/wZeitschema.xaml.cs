using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BELLEZA
{
    /// <summary>
    /// Interaction logic for wZeitschema.xaml
    /// </summary>
    public partial class wZeitschema : Window
    {
        dsStammdaten.tblZeitschemasRow _Row;

        dsStammdaten.tblZS_TagRow[] _TR;

        /// <summary>
        /// pTR needs at least eight rows: control ucZeitschemaTagN binds to pTR[N-1]. Edits go
        /// straight into these rows.
        /// </summary>
        public wZeitschema(dsStammdaten.tblZeitschemasRow pRow, dsStammdaten.tblZS_TagRow[] pTR, bool pEditierbar)
        {
            InitializeComponent();

            _Row = pRow;
            _TR = pTR;

            cbEnabled.IsChecked = pEditierbar;

            txtBez.DataContext = _Row;
            cbMaxAZIsUS.DataContext = _Row;

            // Tageschemas binden
            for (int tag = 1; tag < 9; tag++)
            {
                // Controls are looked up by name, so a missing ucZeitschemaTagN makes lvTag null
                // and throws.
                ucZeitschemaTag lvTag = FindName("ucZeitschemaTag" + tag.ToString()) as ucZeitschemaTag;
                lvTag.DataContext = _TR[tag - 1];
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (txtBez.Text.Length < 1)
                    throw new Exception("Bitte Bezeichner eingeben!");

                DialogResult = true;
                Close();
            }
            catch (Exception exc)
            {
                gf.ShowExc(exc);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Only the copy buttons of the first day are handled. They copy column 2, 3 or 4 from
        /// _TR[0] into _TR[1] to _TR[4], and every other source returns early.
        /// </summary>
        private void ucZeitschemaTag_Button_Click(object sender, RoutedEventArgs e)
        {
            int lvFeld = 0;
            if (e.OriginalSource == ucZeitschemaTag1.btnCopyAZ)
                lvFeld = 2;
            else if (e.OriginalSource == ucZeitschemaTag1.btnCopyMaxAZ)
                lvFeld = 3;
            else if (e.OriginalSource == ucZeitschemaTag1.btnCopyPause)
                lvFeld = 4;
            else
                return;

            for (int tag = 1; tag < 5; tag++)
                _TR[tag][lvFeld] = _TR[0][lvFeld];
            // Controls 2 to 5 show the rows changed above. They are refreshed through
            // UpdateTargetTB after the indexed writes.
            for (int i = 2; i < 6; i++)
            {
                ucZeitschemaTag lvZT = FindName("ucZeitschemaTag" + i.ToString()) as ucZeitschemaTag;
                lvZT.UpdateTargetTB(lvFeld);
            }

            // Only the column copied by btnCopyAZ triggers a recalculation of the total.
            if (e.OriginalSource == ucZeitschemaTag1.btnCopyAZ)
                CalcAZ();
        }

        private void CalcAZ()
        {
            TimeSpan lvAZ = new TimeSpan();
            // Only the time of day of each Arbeitszeit counts. For example, eight rows of 7:30
            // give "60:00", because TotalHours goes beyond 24.
            foreach (dsStammdaten.tblZS_TagRow ldrZS_Tag in _TR)
                lvAZ += ldrZS_Tag.Arbeitszeit.TimeOfDay;

            lblAZ.Content = string.Format("{0}:{1:00}", (int)Math.Truncate(lvAZ.TotalHours), lvAZ.Minutes);
        }

        private void ucZeitschemaTag_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            CalcAZ();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CalcAZ();
        }
    }
}
