/*
 * Dialog for naming a new department or renaming an existing one. It checks that the name is not
 * empty and not already taken, then writes it to the row and returns DialogResult true.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;

namespace BELLEZA
{
	/// <summary>
	/// Interaction logic for wAbteilung.xaml
	/// </summary>
	public partial class wAbteilung : Window
	{
		private dsStammdaten.tblAbteilungenRow _Row;

		public wAbteilung(dsStammdaten.tblAbteilungenRow pRow)
		{
			InitializeComponent();

			_Row = pRow;
			// A detached row is one not yet in a table, so there is no name to preload.
			if (_Row.RowState != DataRowState.Detached)
			{
				txtAbteilung.Text = _Row.Abteilung;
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
				if (txtAbteilung.Text.Length < 1)
					throw new Exception("Bitte einen eindeutigen Abteilungs Namen angeben.");

				if (_Row.RowState == DataRowState.Detached)
				{
					if (gv.Stammdaten.tblAbteilungen.FindByAbteilung(txtAbteilung.Text) != null)
						throw new Exception("Es existiert bereits eine Abteilung mit diesem Namen!");
				}
				else
					if (txtAbteilung.Text != _Row.Abteilung &&
						gv.Stammdaten.tblAbteilungen.FindByAbteilung(txtAbteilung.Text) != null)
						throw new Exception("Es existiert bereits eine Abteilung mit diesem Namen!");

				_Row.Abteilung = txtAbteilung.Text;
				DialogResult = true;
				Close();
			}
			catch (Exception xe)
			{
				gf.ShowExc(xe);
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
		}
	}
}
