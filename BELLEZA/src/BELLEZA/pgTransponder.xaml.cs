/*
 * Manages transponders: the upper grid lists the transponder table, and the lower grid lists the
 * employees whose Transponder column matches the transponder selected above. A read-only DataView
 * over the employee table does the matching, and the selection handler rewrites its RowFilter.
 * Keyboard-focus handlers record which grid was used last, which decides whether Delete removes a
 * transponder or clears an employee's assignment. New and Edit open the wTransponder dialog. On OK
 * they accept the table's changes and serialize the whole gv.Stammdaten dataset to
 * gc.StammdatenDat.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using CodaBib;

namespace BELLEZA {
    /// <summary>
    /// ZE-Software - Transponder ändern/löschen
    /// </summary>

    public partial class pgTransponder : Page, iSD_Delete, iSD_Edit, iSD_DataGrid {
        /// <summary>
        /// Filter used whenever no transponder is selected in the upper grid.
        /// </summary>
        private const string _DV_DRF = "Transponder = 'NOTAG_NOTAG'";
        //---------------------------------------------------------------------
        private DataGrid _DG_Focus;
        //---------------------------------------------------------------------
        private DataView _DV = new DataView(gv.Stammdaten.tblMitarbeiter);
        //---------------------------------------------------------------------
        public pgTransponder() {
            InitializeComponent();
            // Bound straight to the table, so the grid's DataRowView items wrap the table's own
            // rows.
            dataGrid1.ItemsSource = gv.Stammdaten.tblTransponder;
            //-----------------------------------------------------------------
            _DV.AllowDelete = false;
            // The view forbids add, edit and delete from the lower grid. Code changes employee
            // rows directly instead.
            _DV.AllowEdit = false;
            _DV.AllowNew = false;
            // Applied until the first selection change supplies a real transponder value.
            _DV.RowFilter = _DV_DRF;
            dataGrid2.ItemsSource = _DV;
        }

        //#####################################################################

        private void CommandBindingDelete_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // _DG_Focus stays null until one of the two grids has had keyboard focus, so the
            // command is disabled until then.
            if (_DG_Focus != null) e.CanExecute = _DG_Focus.SelectedIndex >= 0;
            else e.CanExecute = false;
        }
        //---------------------------------------------------------------------
        private void CommandBindingDelete_Executed(object sender, ExecutedRoutedEventArgs e) {
            if (_DG_Focus != null) {
                if (_DG_Focus == dataGrid1) {
                    if (dataGrid1.SelectedIndex >= 0) {
                        if (dataGrid1.SelectedItem != null) {
                            // With a DataTable source, each item is a DataRowView, whose Row is
                            // the typed transponder row.
                            dsStammdaten.tblTransponderRow r = ((DataRowView) dataGrid1.SelectedItem).Row as dsStammdaten.tblTransponderRow;
                            if (MessageBox.Show("Möchten Sie den Transponder '" + r.TP + "' inklusive aller Zuordnungen löschen?", "Frage",
                                MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK) {
                                    // Marks the row as deleted in the table, or removes it at once
                                    // if it was never accepted.
                                    r.Delete();
                                }
                            }
                        }
                    } else if (_DG_Focus == dataGrid2) {
                        if (dataGrid2.SelectedIndex >= 0) {
                        if (dataGrid2.SelectedItem != null) {
                            dsStammdaten.tblMitarbeiterRow r = ((DataRowView) dataGrid2.SelectedItem).Row as dsStammdaten.tblMitarbeiterRow;
                            if (MessageBox.Show("Möchten Sie die Zuordnung zu '" + r.Name + " " + r.Vorname + "' aufheben?", "Frage",
                                MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK) {
                                    // Sets the employee's Transponder to DBNull. The row then no
                                    // longer matches the filter and drops out of the lower grid.
                                    r.SetTransponderNull();
                                    // Makes the upper grid re-read its items' values.
                                    dataGrid1.Items.Refresh();
                                }
                            }
                        }
                    }
            }
        }
        //#####################################################################

        private void CommandBindingNew_Executed (object sender, ExecutedRoutedEventArgs e) {
			// The new row stays detached until the dialog returns OK, so Cancel leaves the table
			// unchanged.
			dsStammdaten.tblTransponderRow r = gv.Stammdaten.tblTransponder.NewtblTransponderRow();
			wTransponder dlg = new wTransponder(r, true) {
				Owner = Application.Current.MainWindow
			};
			if (dlg.ShowDialog() == true) {
				try {
					gv.Stammdaten.tblTransponder.AddtblTransponderRow(r);
					// Commits all pending changes in the transponder table before the dataset is
					// saved.
					gv.Stammdaten.tblTransponder.AcceptChanges();
                    CodaBib.gf.SaveSerObj(gc.StammdatenDat, gv.Stammdaten, true, false);
					// Selects the last item, which is the new row as long as the grid is unsorted.
					dataGrid1.SelectedIndex = dataGrid1.Items.Count - 1;
				} catch (Exception ex) {
					// An exception from adding, accepting or saving lands here, and the dialog's
					// input is not kept in the table.
					gf.ShowExc(ex);
				}
			}
        }

        //#####################################################################

        void iSD_Edit.DoEdit() {
            // Editing always works on the upper grid, whichever grid last had focus.
            if (dataGrid1.SelectedIndex >= 0) {
                if (dataGrid1.SelectedItem != null) {
                    dsStammdaten.tblTransponderRow r = ((DataRowView) dataGrid1.SelectedItem).Row as dsStammdaten.tblTransponderRow;
                    wTransponder dlg = new wTransponder(r, false) {
                        Owner = Application.Current.MainWindow
                    };
                    // The dialog edits the row in place. Cancel rolls the row back to its values
                    // from the last AcceptChanges.
                    if (dlg.ShowDialog() == true) {
                        gv.Stammdaten.tblTransponder.AcceptChanges();
                        CodaBib.gf.SaveSerObj(gc.StammdatenDat, gv.Stammdaten, true, false);
                    } else r.RejectChanges();
                }
            }
        }
        //#####################################################################

        System.Windows.Controls.DataGrid iSD_DataGrid.MyDataGrid {
            get { return dataGrid1; }
        }
        //#####################################################################

        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (dataGrid1.SelectedIndex >= 0) {
                // Single quotes are doubled for the filter syntax. For example, TP "A'1" gives the
                // filter Transponder = 'A''1'.
                dsStammdaten.tblTransponderRow r = ((DataRowView) dataGrid1.SelectedItem).Row as dsStammdaten.tblTransponderRow;
                //-------------------------------------------------------------
                _DV.RowFilter = "Transponder = '" + r.TP.Replace("'", "''") + "'";
            } else _DV.RowFilter = _DV_DRF;
        }
        //---------------------------------------------------------------------
        private void dataGrid1_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            _DG_Focus = dataGrid1;
        }
        //---------------------------------------------------------------------
        private void dataGrid2_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            _DG_Focus = dataGrid2;
        }
        //#####################################################################

		private void CommandBindingUndo_Executed(object sender, ExecutedRoutedEventArgs e) {
			// Undo only redraws the upper grid from the current row values and changes no data.
			dataGrid1.Items.Refresh();
		}
	}
}
