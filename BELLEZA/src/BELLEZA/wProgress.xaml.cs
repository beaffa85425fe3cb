/*
 * Progress window that cancels every close attempt until its owner sets _CanClose to true.
 */
using System.ComponentModel;
using System.Windows;

namespace BELLEZA
{
	/// <summary>
	/// Interaction logic for wProgress.xaml
	/// </summary>
	public partial class wProgress : Window
	{
		public bool _CanClose;

		public wProgress()
		{
			InitializeComponent();
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			e.Cancel = !_CanClose;
		}
	}
}
