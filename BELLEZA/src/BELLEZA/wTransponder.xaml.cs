/*
 * Edits a transponder row supplied by the caller. A new row gets its number typed in, which must
 * be non-empty and not yet in gv.Stammdaten.tblTransponder; an existing row keeps its number
 * locked and only its description is written. The row is only filled, not added to a table;
 * DialogResult true signals success.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace BELLEZA
{
	/// <summary>
	/// Interaction logic for wTransponder.xaml
	/// </summary>
	public partial class wTransponder : Window
	{
		private dsStammdaten.tblTransponderRow _Row;
		private bool _Neu;

		public wTransponder(dsStammdaten.tblTransponderRow pRow, bool pNeu)
		{
			InitializeComponent();

			_Row = pRow;
			_Neu = pNeu;
			txtTP.IsEnabled = _Neu;
			if (!_Neu)
			{
				txtTP.Text = _Row.TP;
				txtBez.Text = _Row.Bez;
			}
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (txtTP.Text.Length < 1)
					throw new Exception("Bitte eine Transponder-Nummer angeben.");

				if (_Neu)
				{
					if (gv.Stammdaten.tblTransponder.FindByTP(txtTP.Text) != null)
						throw new Exception("Es existiert bereits ein Transponder mit dieser Nummer!");
					_Row.TP = txtTP.Text;
				}

				_Row.Bez = txtBez.Text;
				DialogResult = true;
				Close();
			}
			catch (Exception xe)
			{
				// Validation errors land here, so the dialog stays open for correction.
				gf.ShowExc(xe);
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
		}
	}
}
