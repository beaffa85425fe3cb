/*
 * Shows an employee's time bookings for a chosen date range in one of three modes: a per-day
 * table, a month-by-day year grid or a vacation overview. The period radio buttons and date
 * pickers set the range. The Refresh command copies that range into _Von/_Bis and runs the
 * matching calculation on a background task while a modal progress window blocks the page. Each
 * calculation hands its result back to the UI thread through the Dispatcher. Edits write to
 * gv.Prot.tblEvents, save it and then execute Refresh again, so the views are always rebuilt from
 * the saved events.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace BELLEZA
{
    /// <summary>
    /// Interaktionslogik für pgBuchungen.xaml
    /// </summary>
    public partial class pgBuchungen : Page
    {
        /// <summary>
        /// Employee list for cmbMA; the constructor sorts it by name and hides rows whose
        /// Ausblenden flag is true.
        /// </summary>
        private DataView _DV = new DataView(gv.Stammdaten.tblMitarbeiter);
		/// <summary>
		/// Snapshot of the picker range, taken when Refresh starts, so the background calculation
		/// never reads the date pickers from another thread.
		/// </summary>
		private DateTime _Von = DateTime.MinValue;
		private DateTime _Bis = DateTime.MaxValue;
		/// <summary>
		/// Progress dialog for the running calculation; created in RefreshExecuted and closed and
		/// cleared by AfterCalcTask.
		/// </summary>
		private wProgress _wndProgress;

		public pgBuchungen()
		{
			InitializeComponent();

			calendar1.Visibility = Visibility.Collapsed;
			dpVon.SelectedDate = DateTime.Now;
			dpBis.SelectedDate = DateTime.Now;


			Style styDGC = Application.Current.Resources["dgECenterStyle"] as Style;
			// Builds 31 day columns for the year grid; each row item is indexed by day, so column
			// i (header i+1) binds "[i].Txt". For example, header "1" binds "[0].Txt".
			for(int i = 0; i < 31; i++)
			{
				var c = new DataGridTextColumn();
				c.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
				c.Header = (i + 1).ToString();
				c.ElementStyle = styDGC;
                c.Binding = new System.Windows.Data.Binding("[" + i.ToString() + "].Txt");
				// The cell background comes from the item's own Background only while the cell is
				// unselected, so the grid's selection highlight still shows.
				Style s = new Style(typeof(DataGridCell));
				Trigger t = new Trigger();
				t.Property = DataGridCell.IsSelectedProperty;
				t.Value = false;
				Setter st = new Setter();
				st.Property = Control.BackgroundProperty;
				st.Value = new System.Windows.Data.Binding("[" + i.ToString() + "].Background");
				t.Setters.Add(st);
				s.Triggers.Add(t);
				c.CellStyle = s;
                dgJahr.Columns.Add(c);
            }
            // Same 31 day columns for the vacation grid, but without a text binding: only the cell
            // background carries the information.
            for (int i = 0; i < 31; i++)
            {
                var c = new DataGridTextColumn();
                c.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                c.Header = (i + 1).ToString();
                c.ElementStyle = styDGC;
                Style s = new Style(typeof(DataGridCell));
                Trigger t = new Trigger();
                t.Property = DataGridCell.IsSelectedProperty;
                t.Value = false;
                Setter st = new Setter();
                st.Property = Control.BackgroundProperty;
                st.Value = new System.Windows.Data.Binding("[" + i.ToString() + "].Background");
                t.Setters.Add(st);
                s.Triggers.Add(t);
                c.CellStyle = s;
                dgUrlaub.Columns.Add(c);
            }

            // Passing a null sender bypasses the IsLoaded check, so the page opens on the
            // Monday-to-Sunday week that contains today.
            rbwoche_Checked(null, null);

			_DV.Sort = "Name, Vorname";
			_DV.RowFilter = "Ausblenden IS NULL OR (Ausblenden IS NOT NULL AND Ausblenden = FALSE)";
			cmbMA.ItemsSource = _DV;
			cmbZS.ItemsSource = gv.Stammdaten.tblZeitschemas;
			// Preselect the first time schema only when at least one exists; otherwise the
			// selection stays empty and Replace remains disabled.
			if(gv.Stammdaten.tblZeitschemas.Rows.Count > 0)
			{
				cmbZS.SelectedIndex = 0;
			}
		}
		#region "Aufbau"
		/// <summary>
		/// Validates the range and colours the From/To labels red when From is after To. Table and
		/// year modes also need a selected employee; vacation mode does not. Before the page is
		/// loaded, the command is always disabled.
		/// </summary>
		private void CommandBinding_CanExecuteRefresh(object sender, CanExecuteRoutedEventArgs e)
		{
			if(IsLoaded)
			{
				bool bValid = false;
				if(dpVon.SelectedDate.Value <= dpBis.SelectedDate.Value)
				{
					bValid = true;
					lblVon.Foreground = Brushes.Black;
					lblBis.Foreground = Brushes.Black;
				}
				else
				{
					lblVon.Foreground = Brushes.Red;
					lblBis.Foreground = Brushes.Red;
				}

				if(rbTabelle.IsChecked.Value || rbJahresUebersicht.IsChecked.Value)
				{
					e.CanExecute = cmbMA.SelectedItem != null && bValid;
				}
				else
				{
					e.CanExecute = bValid;
				}
			}
			else
			{
				e.CanExecute = false;
			}
		}
		private void CommandBinding_RefreshExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// The employee stays null in vacation mode, where none is required.
			dsStammdaten.tblMitarbeiterRow MA = cmbMA.SelectedItem != null ? (cmbMA.SelectedItem as DataRowView).Row as dsStammdaten.tblMitarbeiterRow : null;
			_Von = dpVon.SelectedDate.Value;
			_Bis = dpBis.SelectedDate.Value;

			_wndProgress = new wProgress();
			_wndProgress.Owner = Application.Current.MainWindow;
			if(rbTabelle.IsChecked.Value)
			{
				// The continuation runs whether or not the calculation throws, so the progress
				// dialog is always closed.
				System.Threading.Tasks.Task oCalcTask = System.Threading.Tasks.Task.Factory.StartNew(() => 
				{
					CalcTable(MA);
				});
				oCalcTask.ContinueWith((System.Threading.Tasks.Task ot) => 
				{
					AfterCalcTask();
				});
			}
            else if (rbJahresUebersicht.IsChecked.Value)
            {
                System.Threading.Tasks.Task oCalcTask = System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    CalcJahr(MA);
                });
                oCalcTask.ContinueWith((System.Threading.Tasks.Task ot) =>
                {
                    AfterCalcTask();
                });
            }
            else
            {
                System.Threading.Tasks.Task oCalcTask = System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    CalcUrlaub();
                });
                oCalcTask.ContinueWith((System.Threading.Tasks.Task ot) =>
                {
                    AfterCalcTask();
                });
            }
            // Blocks here until AfterCalcTask closes the dialog. Dispatcher.Invoke calls from the
            // task wait until the UI thread pumps messages, which first happens inside this modal
            // loop.
            _wndProgress.ShowDialog();
			_wndProgress = null;
		}
		private void AfterCalcTask()
		{
			Dispatcher.Invoke(new Action(() => 
			{
				// The null check stops a second close once the dialog has already been cleared.
				if(_wndProgress != null)
				{
					_wndProgress._CanClose = true;
					_wndProgress.Close();
					_wndProgress = null;
				}
			}));
		}
		/// <summary>
		/// Runs on the background task; only the assignment of the results to controls is
		/// marshalled to the UI thread.
		/// </summary>
		private void CalcTable(dsStammdaten.tblMitarbeiterRow pM)
		{
			cBuchungen_CalcTable oBTC = new cBuchungen_CalcTable(pM, _Von, _Bis);
			oBTC.Run();
            // Accepting the changes leaves the computed rows as unmodified before they are bound.
            oBTC._dsBuchungen.AcceptChanges();
            Dispatcher.Invoke(new Action(() => 
			{
				dt1.ItemsSource = oBTC._dsBuchungen.tblBuchungen1;
				ShowSaldo(oBTC);
			}));
		}
		private void CalcJahr(dsStammdaten.tblMitarbeiterRow pM)
		{
			cBuchungen_CalcJahr oCJ = new cBuchungen_CalcJahr(pM, _Von, _Bis);
			oCJ.Run();
			Dispatcher.Invoke(new Action(() =>
			{
				dgJahr.ItemsSource = oCJ._JUL;
				ShowSaldo(oCJ);
			}));
        }
        private void CalcUrlaub()
        {
            cBuchungen_CalcUrlaub oCU = new cBuchungen_CalcUrlaub();
            oCU.Run(_Von, _Bis);
            Dispatcher.Invoke(new Action(() =>
            {
                dgUrlaub.ItemsSource = oCU._UrlaubList;
            }));
        }
        /// <summary>
        /// Fills the balance labels from a finished table or year calculation; the balance date is
        /// the end of the range.
        /// </summary>
        private void ShowSaldo(cCalcEvents pCE)
		{
			lblSaldoZum.Content = _Bis.ToShortDateString();
			lblNormalstd.Content = gf.MinToHHmm(pCE._SaldoNorm);
			lblUeberstd.Content = gf.MinToHHmm(pCE._SaldoUeberStd);
			lblResturlaub.Content = pCE._SaldoUrlaub.ToString() + " Tage";
			lblKrankTotal.Content = pCE._Krank_TotalCount.ToString() + " Tage";
		}
		/// <summary>
		/// Every row starts from white on black, so its colours depend only on this item. An 'F' in
		/// Info turns the row yellow and takes precedence over the WochenTag &gt; 4 colour. Red
		/// text marks days where NormalStd is below Arbeitszeit.
		/// </summary>
		private void dt1_LoadingRow(object sender, DataGridRowEventArgs e)
		{
			e.Row.Background = Brushes.White;
			e.Row.Foreground = Brushes.Black;
			DataRowView oDRV = e.Row.Item as DataRowView;
			if(oDRV != null)
			{
                dsBuchungen.tblBuchungen1Row oR = oDRV.Row as dsBuchungen.tblBuchungen1Row;
				if(oR != null)
				{
					if(oR.Info.Contains('F'))
					{
						e.Row.Background = Brushes.Yellow;
					}
					else if(oR.WochenTag > 4)
					{
						e.Row.Background = Brushes.BlanchedAlmond;
					}
					if(oR.NormalStd < oR.Arbeitszeit)
					{
						e.Row.Foreground = Brushes.Red;
					}
				}
			}
		}
		/// <summary>
		/// The detail grid shows the bookings of one day only when exactly one day row is selected.
		/// </summary>
		private void dt1_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if(dt1.SelectedItems.Count == 1)
			{
                dsBuchungen.tblBuchungen1Row oBTR = (dt1.SelectedItem as DataRowView).Row as dsBuchungen.tblBuchungen1Row;
				dt2.ItemsSource = oBTR.GettblBuchungen2Rows();
			}
			else
			{
				dt2.ItemsSource = null;
			}
		}
		private void CommandBinding_ReplaceCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Guards against the handler running before the named elements are assigned.
			if(dt1 != null && cmbZS != null)
			{
				e.CanExecute = dt1.SelectedItems.Count > 0 && cmbZS.SelectedItem != null;
			}
			else
			{
				e.CanExecute = false;
			}
		}
		/// <summary>
		/// Sets the chosen time schema on every event of the selected days except Gehend and
		/// Gehend_Manuell bookings. Events missing from the table are skipped. The events are then
		/// saved, and Refresh recalculates.
		/// </summary>
		private void CommandBinding_ReplaceExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if(dt1.SelectedItems.Count > 0 && cmbZS.SelectedItem != null)
			{
                if (MessageBox.Show("Möchten Sie wirklich bei allen Buchungen der markierten Tage das Zeitschema ändern?", "Zeitschema ändern", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    int iNew = Convert.ToInt32(cmbZS.SelectedValue);
                    foreach (var Row1 in dt1.SelectedItems)
                    {
                        dsBuchungen.tblBuchungen1Row oR = (Row1 as DataRowView).Row as dsBuchungen.tblBuchungen1Row;
                        dsBuchungen.tblBuchungen2Row[] o2 = oR.GettblBuchungen2Rows();
                        foreach (dsBuchungen.tblBuchungen2Row oR2 in o2)
                        {
                            dsProt.tblEventsRow oR3 = gv.Prot.tblEvents.FindByID(oR2.EventID);
                            if (oR3 != null && oR3.BuchungsArt != (byte)eBuchungsArt.Gehend && oR3.BuchungsArt != (byte)eBuchungsArt.Gehend_Manuell)
                            {
                                oR3.ZFID = iNew;
                            }
                        }
                    }
                    gv.Prot.tblEvents.AcceptChanges();
                    CodaBib.gf.SaveSerObj(gc.ProtDat, gv.Prot, true, false);
                    NavigationCommands.Refresh.Execute(null, this);
                }
            }
		}
		private void CommandBinding_NewCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;
			if(this.IsLoaded)
			{
				e.CanExecute = cmbMA.SelectedItem != null && (rbTabelle.IsChecked.Value || rbJahresUebersicht.IsChecked.Value);
			}
		}
		/// <summary>
		/// Opens the manual-booking window. Its range starts from now by default; otherwise it runs
		/// from the first to the last selected day in the table or year grid.
		/// </summary>
		private void CommandBinding_NewExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			dsStammdaten.tblMitarbeiterRow oMA = (cmbMA.SelectedItem as DataRowView).Row as dsStammdaten.tblMitarbeiterRow;
			DateTime pD1 = System.DateTime.Now;
			DateTime pD2 = pD1;
			if(rbTabelle.IsChecked.Value)
			{
				if(dt1.SelectedItems.Count > 0)
				{
					pD1 = ((dt1.SelectedItems[0] as DataRowView).Row as dsBuchungen.tblBuchungen1Row).Tag;
					if(dt1.SelectedItems.Count > 1)
					{
						pD2 = ((dt1.SelectedItems[dt1.SelectedItems.Count - 1] as DataRowView).Row as dsBuchungen.tblBuchungen1Row).Tag;
					}
					else
					{
						pD2 = pD1;
					}
				}
			}
			else if(rbJahresUebersicht.IsChecked.Value)
			{
				if(dgJahr.SelectedCells.Count > 0)
				{
					DataGridCellInfo oCell = dgJahr.SelectedCells[0];
					// A year-grid row is a List<cJU_Tag>, and the column's DisplayIndex picks the
					// day within it.
					pD1 = (oCell.Item as List<cJU_Tag>)[dgJahr.SelectedCells[0].Column.DisplayIndex].ThisDay;
					if(dgJahr.SelectedCells.Count > 1)
					{
						DataGridCellInfo oCell2 = dgJahr.SelectedCells[dgJahr.SelectedCells.Count - 1];
						pD2 = (oCell2.Item as List<cJU_Tag>)[dgJahr.SelectedCells[dgJahr.SelectedCells.Count - 1].Column.DisplayIndex].ThisDay;
					}
					else
					{
						pD2 = pD1;
					}
				}
			}
			// Selections can be made bottom-up, so the two dates are swapped to keep pD1 <= pD2.
			if(pD2 < pD1) { DateTime lvT = pD1; pD1 = pD2; pD2 = lvT; }
			wManBuchung oMB = new wManBuchung(oMA, pD1, pD2);
			oMB.Owner = Application.Current.MainWindow;
			oMB.ShowDialog();
			// Refresh only when the dialog reports changed data.
			if(oMB.DatenGeaendert)
			{
				NavigationCommands.Refresh.Execute(null, this);
			}
		}
		private void CommandBinding_DeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;
			if(dt2 != null && dt2.SelectedItem != null)
			{
				e.CanExecute = true;
			}
		}
		/// <summary>
		/// Deletes the event behind the selected detail row from gv.Prot.tblEvents, saves the
		/// events and recalculates through Refresh.
		/// </summary>
		private void CommandBinding_DeleteExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if(dt2.SelectedItem != null)
			{
                if (MessageBox.Show("Möchten Sie die markierte Zeile wirklich löschen?" + Environment.NewLine + Environment.NewLine + "Im Anschluss wird automatisch eine Neuberechnung durchgeführt!", "Buchung löschen", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    var oR = dt2.SelectedItem as dsBuchungen.tblBuchungen2Row;
                    var oE = gv.Prot.tblEvents.FindByID(oR.EventID);
                    oE.Delete();
                    gv.Prot.tblEvents.AcceptChanges();
                    CodaBib.gf.SaveSerObj(gc.ProtDat, gv.Prot, true, false);
                    NavigationCommands.Refresh.Execute(null, this);
                }
            }
		}
		/// <summary>
		/// Clears all results and balances that belong to the previous employee, then refreshes if
		/// the command is enabled.
		/// </summary>
		private void cmbMA_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			dt1.ItemsSource = null;
			dgJahr.ItemsSource = null;
			lblSaldoZum.Content = "-";
			lblNormalstd.Content = "-";
			lblUeberstd.Content = "-";
			lblResturlaub.Content = "-";
			lblKrankTotal.Content = "-";
			UpdateRefreshIfPossible();
		}
		/// <summary>
		/// Set just before code changes dpVon, so calendar1_SelectedDatesChanged skips one round of
		/// re-normalising. It is set only when the date really differs; an unchanged date raises no
		/// event, and the flag would then swallow the next user change.
		/// </summary>
		bool dpVon_SelectedDateChanged_VonRBWMJ;
        /// <summary>
        /// Snaps the range to the week. For example, a Wednesday steps back two days to Monday, and
        /// the range ends on the Sunday six days later.
        /// </summary>
        private void rbwoche_Checked(object sender, RoutedEventArgs e)
		{
			if(IsLoaded || sender == null)
			{
				DateTime dSelected = dpVon.SelectedDate.Value;
				DateTime dMon = dSelected;
				while(dMon.DayOfWeek != DayOfWeek.Monday)
				{
					dMon = dMon.AddDays(-1);
				}
				DateTime dSun = dMon.AddDays(6);
				if(dpVon.SelectedDate.Value != dMon)
				{
					dpVon_SelectedDateChanged_VonRBWMJ = true;
					dpVon.SelectedDate = dMon;
				}
				dpBis.SelectedDate = dSun;
				UpdateRefreshIfPossible();
			}
		}
		/// <summary>
		/// Snaps the range to the whole month; DaysInMonth supplies the last day, for example 29
		/// for February in a leap year.
		/// </summary>
		private void rbMonat_Checked(object sender, RoutedEventArgs e)
		{
			DateTime dSelected = dpVon.SelectedDate.Value;
			DateTime dMon = new DateTime(dSelected.Year, dSelected.Month, 1);
			DateTime dSun = new DateTime(dMon.Year, dMon.Month, DateTime.DaysInMonth(dMon.Year, dMon.Month));
			if(dpVon.SelectedDate.Value != dMon)
			{
				dpVon_SelectedDateChanged_VonRBWMJ = true;
				dpVon.SelectedDate = dMon;
			}
			dpBis.SelectedDate = dSun;
			UpdateRefreshIfPossible();
		}
		/// <summary>
		/// Snaps the range to January 1 through December 31 of the selected year.
		/// </summary>
		private void rbJahr_Checked(object sender, RoutedEventArgs e)
		{
			DateTime dSelected = dpVon.SelectedDate.Value;
			DateTime dMon = new DateTime(dSelected.Year, 1, 1).Date;
			DateTime dSun = new DateTime(dMon.Year, 12, 31).Date;
			if(dpVon.SelectedDate.Value != dMon)
			{
				dpVon_SelectedDateChanged_VonRBWMJ = true;
				dpVon.SelectedDate = dMon;
			}
			dpBis.SelectedDate = dSun;
			UpdateRefreshIfPossible();
		}
		/// <summary>
		/// The year overview needs the year period. If rbJahr isn't checked yet it is switched on;
		/// otherwise refresh directly.
		/// </summary>
		private void rbJahresUebersicht_Checked(object sender, RoutedEventArgs e)
		{
			if(IsLoaded)
			{
				if(!rbJahr.IsChecked.Value)
				{
					rbJahr.IsChecked = true;
				}
				else
				{
					UpdateRefreshIfPossible();
				}
			}
		}
		/// <summary>
		/// Row index i is the month offset from January of the selected year; for example, row 2
		/// gets the month name of March in the current culture.
		/// </summary>
		private void dgJahr_LoadingRow(object sender, DataGridRowEventArgs e)
		{
			DateTime dT = dpVon.SelectedDate.Value;
			dT = new DateTime(dT.Year, 1, 1);
			int iM = e.Row.GetIndex();
			if(iM > 0)
			{
				dT = dT.AddMonths(iM);
			}
			e.Row.Header = dT.ToString("MMMM");
		}
		private void rbTabelle_Checked(object sender, RoutedEventArgs e)
		{
			if(IsLoaded)
			{
				UpdateRefreshIfPossible();
			}
		}
		private void rbUrlaubsUebersicht_Checked(object sender, RoutedEventArgs e)
		{
			if(IsLoaded)
			{
				if(!rbJahr.IsChecked.Value)
				{
					rbJahr.IsChecked = true;
				}
				else
				{
					UpdateRefreshIfPossible();
				}
			}
		}
        /// <summary>
        /// Walks the default DataGrid template (Border, ScrollViewer, Grid, Button) to hide the
        /// top-left select-all button. If the template differs, a cast or GetChild fails and the
        /// catch leaves the grid unchanged.
        /// </summary>
        private void dgJahr_Loaded(object sender, RoutedEventArgs e)
        {
			try
			{
				DataGrid dgX = (DataGrid)sender;
				var B1 = (Border)VisualTreeHelper.GetChild(dgX, 0);
				var M1 = (ScrollViewer)VisualTreeHelper.GetChild(B1, 0);
				var G1 = (Grid)VisualTreeHelper.GetChild(M1, 0);
				var bt = (Button)VisualTreeHelper.GetChild(G1, 0);
				bt.Visibility = Visibility.Collapsed;
			}
			catch
			{
			}
		}
        /// <summary>
        /// The vacation grid has the same one-row-per-month layout as the year grid, so it reuses
        /// the month headers.
        /// </summary>
        private void dgUrlaub_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            dgJahr_LoadingRow(sender, e);
        }

        /// <summary>
        /// The row item is a List&lt;cJU_UrlaubTag&gt;, and the column's DisplayIndex selects the
        /// day whose employees are listed below. With no cell added, the list is cleared.
        /// </summary>
        private void dgUrlaub_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (e.AddedCells.Count > 0)
            {
                DataGridCellInfo oCell = e.AddedCells[0];
                var oUrlaubTagList = (oCell.Item as List<cJU_UrlaubTag>);
                dgUrlaubPersonen.ItemsSource = oUrlaubTagList[e.AddedCells[0].Column.DisplayIndex].Mitarbeiter;

            }
            else
            {
                dgUrlaubPersonen.ItemsSource = null;
            }
        }
        #endregion
        /// <summary>
        /// Moves the start date back by one week, month or year according to the period; with no
        /// period button checked, the date is set unchanged.
        /// </summary>
        private void btnDateBack_Click(object sender, RoutedEventArgs e)
		{
			DateTime dt = dpVon.SelectedDate.Value;
			if(rbwoche.IsChecked.Value)
			{
				dt = dt.AddDays(-7.0);
			}
			else if(rbMonat.IsChecked.Value)
			{
				dt = dt.AddMonths(-1);
			}
			else if(rbJahr.IsChecked.Value)
			{
				dt = dt.AddYears(-1);
			}
			dpVon.SelectedDate = dt;
		}

		/// <summary>
		/// Moves the start date forward by the same steps as btnDateBack_Click.
		/// </summary>
		private void btnDateForward_Click(object sender, RoutedEventArgs e)
		{
			DateTime dt = dpVon.SelectedDate.Value;
			if(rbwoche.IsChecked.Value)
			{
				dt = dt.AddDays(7);
			}
			else if(rbMonat.IsChecked.Value)
			{
				dt = dt.AddMonths(1);
			}
			else if(rbJahr.IsChecked.Value)
			{
				dt = dt.AddYears(1);
			}
			dpVon.SelectedDate = dt;
		}
		/// <summary>
		/// Executes Refresh only when its CanExecute check passes, so an invalid range or a missing
		/// employee skips it silently.
		/// </summary>
		private void UpdateRefreshIfPossible()
		{
			if(NavigationCommands.Refresh.CanExecute(null, this))
			{
				NavigationCommands.Refresh.Execute(null, this);
			}
		}
		/// <summary>
		/// Re-applies the active period to a newly picked date. A change that a period handler
		/// caused itself is skipped once through the flag. The null sender lets the week handler
		/// run regardless of IsLoaded.
		/// </summary>
		private void calendar1_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
		{
			if(dpVon_SelectedDateChanged_VonRBWMJ)
			{
				dpVon_SelectedDateChanged_VonRBWMJ = false;
				return;
			}
			if(rbwoche.IsChecked.Value)
			{
				rbwoche_Checked(null, null);
			}
			else if(rbMonat.IsChecked.Value)
			{
				rbMonat_Checked(null, null);
			}
			else if(rbJahr.IsChecked.Value)
			{
				rbJahr_Checked(null, null);
			}
			else
			{
				UpdateRefreshIfPossible();
			}
		}
        /// <summary>
        /// The raw-events window may edit gv.Prot.tblEvents, so the events are accepted, saved and
        /// recalculated after it closes.
        /// </summary>
        private void btnRohEvents_Click(object sender, RoutedEventArgs e)
        {
            wEventsRoh w = new wEventsRoh();
            w.Owner = Application.Current.MainWindow;
            w.ShowDialog();

            gv.Prot.tblEvents.AcceptChanges();
            CodaBib.gf.SaveSerObj(gc.ProtDat, gv.Prot, true, false);
            UpdateRefreshIfPossible();
        }

        /// <summary>
        /// Toggles how the booking's time is counted: a null or non-positive BuchungsArtZeit
        /// becomes Netto, a positive one becomes Brutto. The event is then saved and recalculated.
        /// </summary>
        private void mnuNeueSchicht_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mnu = sender as MenuItem;
            dsBuchungen.tblBuchungen2Row r = mnu.DataContext as dsBuchungen.tblBuchungen2Row;
            bool bZeit;
            if(r.IsBuchungsArtZeitNull())
            {
                bZeit = true;
            }
            else if(r.BuchungsArtZeit > 0)
            {
                bZeit = false;
            }
            else
            {
                bZeit = true;
            }
            dsProt.tblEventsRow r2 = gv.Prot.tblEvents.FindByID(r.EventID);
            r2.BuchungsArtZeit = bZeit ? (int)cENUM.BuchungsArtZeit.Netto : (int)cENUM.BuchungsArtZeit.Brutto;
            gv.Prot.tblEvents.AcceptChanges();
            CodaBib.gf.SaveSerObj(gc.ProtDat, gv.Prot, true, false);
            NavigationCommands.Refresh.Execute(null, this);
        }
        /// <summary>
        /// The context menu opens only for a selected Kommend or Kommend_Manuell booking. Its first
        /// item is checked when BuchungsArtZeit is positive, matching the toggle in
        /// mnuNeueSchicht_Click.
        /// </summary>
        private void dtDetails_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if(dt2.SelectedItem == null)
            {
                e.Handled = true;
                return;
            }
            var r = dt2.SelectedItem as dsBuchungen.tblBuchungen2Row;
            if (r.BuchungsArt != (byte)eBuchungsArt.Kommend && r.BuchungsArt != (byte)eBuchungsArt.Kommend_Manuell)
            {
                e.Handled = true;
                return;
            }
            var m = (dt2.ItemContainerGenerator.ContainerFromIndex(dt2.SelectedIndex) as DataGridRow).ContextMenu.Items[0] as MenuItem;
            if(r.IsBuchungsArtZeitNull())
            {
                m.IsChecked = false;
            }
            else
            {
                m.IsChecked = r.BuchungsArtZeit > 0;
            }
        }
    }
}
