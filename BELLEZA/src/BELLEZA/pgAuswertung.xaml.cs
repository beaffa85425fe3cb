/*
 * Runs an evaluation for chosen employees over a date range and shows the result in a report. The
 * command handler copies the selected grid rows into _SelMi and builds a one-row table holding the
 * range, plus the result table for the chosen report kind. It then calculates every employee in
 * parallel on a worker task while a modal progress window blocks the UI thread. The task's
 * continuation closes that window, the filled table is handed to wReport, and the per-run fields
 * are reset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BELLEZA
{
	public partial class pgAuswertung : Page
	{
		private DataView				_DV;
		private List<dsStammdaten.tblMitarbeiterRow>	_SelMi;
		private wProgress				_wndProgress;
		private dsAuswertung.tblAllgemeinDataTable		_tblAG;
		private dsAuswertung.tblJahrDataTable			_tblJahr;
		private dsAuswertung.tblWMDataTable				_tblWM;
		private eBericht				_Bericht;

		public pgAuswertung()
		{
			_DV = new DataView(gv.Stammdaten.tblMitarbeiter);
			_SelMi = new List<dsStammdaten.tblMitarbeiterRow>();

			InitializeComponent();

			dpVon.SelectedDate = DateTime.Now;
			dpBis.SelectedDate = DateTime.Now;

			// Mitarbeiter View
			_DV.Sort = "Name, Vorname";
			// Rows whose Ausblenden is null or false are listed; only rows explicitly set to true
			// are hidden.
			_DV.RowFilter = "Ausblenden IS NULL OR (Ausblenden IS NOT NULL AND Ausblenden = FALSE)";
			dgPersExists.ItemsSource = _DV;
		}

		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
		}

		private void btnPersExistsUnselect_Click(object sender, RoutedEventArgs e)
		{
			dgPersExists.SelectedItems.Clear();
		}

		private void CommandBindingPP_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;
			if (IsLoaded)
			{
				bool lvbOK = false;
				// If either date is empty, the lifted comparison is false, so the range counts as
				// invalid and both labels turn red.
				if (dpVon.SelectedDate <= dpBis.SelectedDate)
				{
					lvbOK = true;
					lblVon.Foreground = Brushes.Black;
					lblBis.Foreground = Brushes.Black;
				}
				else
				{
					lblVon.Foreground = Brushes.Red;
					lblBis.Foreground = Brushes.Red;
				}

				e.CanExecute = dgPersExists.SelectedItems.Count > 0 && lvbOK;
			}
		}

		private void CommandBindingPP_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Mitarbeiter in Liste schreiben
			_SelMi.Clear();
			dsStammdaten.tblMitarbeiterRow lvM;
			foreach (var xo in dgPersExists.SelectedItems)
			{
				lvM = (xo as DataRowView).Row as dsStammdaten.tblMitarbeiterRow;
				_SelMi.Add(lvM);
			}

			_Bericht = (eBericht)Convert.ToByte(e.Parameter);

			_tblAG = new dsAuswertung.tblAllgemeinDataTable();
			_tblAG.AddtblAllgemeinRow(string.Empty, dpVon.SelectedDate.Value, dpBis.SelectedDate.Value);
			_tblAG.AcceptChanges();

			// Only the table for the chosen kind is created; the other stays null and is passed as
			// null to each calculation.
			if (_Bericht == eBericht.Jahr)
				_tblJahr = new dsAuswertung.tblJahrDataTable();
			else
				_tblWM = new dsAuswertung.tblWMDataTable();

			_wndProgress = new wProgress();
			_wndProgress.Owner = Application.Current.MainWindow;

			Task.Factory.StartNew(() => CalcAlleMitarbeiter())
				.ContinueWith(ot => AfterCalcTask());
			// ShowDialog blocks here until AfterCalcTask closes the window, so the tables below
			// are read only after the calculation task has ended.
			_wndProgress.ShowDialog();

			DataTable lvTbl = _Bericht != eBericht.Jahr ? _tblWM : (DataTable)_tblJahr;
			lvTbl.AcceptChanges();
			new wReport(_Bericht,  _tblAG, lvTbl ){Owner = Application.Current.MainWindow}.ShowDialog();
			_tblAG = null;
			_tblJahr = null;
			_tblWM = null;
			_SelMi.Clear();
		}

		private void AfterCalcTask()
		{
			// Runs on the continuation's thread, so closing the window is marshalled to the UI
			// thread; _CanClose is set before Close is called.
			Dispatcher.Invoke(new Action(() =>
				{
					if (_wndProgress != null)
					{
						_wndProgress._CanClose = true;
						_wndProgress.Close();
						_wndProgress = null;
					}
				}));
		}

		private void CalcAlleMitarbeiter()
		{
			try
			{
				Parallel.ForEach(_SelMi, lvDR => CalcMitarbeiter(lvDR));
			}
			catch (Exception xe)
			{
				gf.ShowExc(xe);
			}
		}

		private void CalcMitarbeiter(dsStammdaten.tblMitarbeiterRow pM)
		{
			var cc = new cAuswertung_Calc(pM, _tblAG[0].AuswertungVon.Date, _tblAG[0].AuswertungBis.Date);
			cc.Run(_Bericht, _tblJahr, _tblWM);
		}
	}
}
