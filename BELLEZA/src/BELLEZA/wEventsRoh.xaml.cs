using System.Windows;

namespace BELLEZA
{
	/// <summary>
	/// Interaction logic for wEventsRoh.xaml
	/// </summary>
	public partial class wEventsRoh : Window
	{
		public wEventsRoh()
		{
			InitializeComponent();
			// Bound directly to gv.Prot.tblEvents. Nothing is saved from this window.
			dataGrid1.ItemsSource = gv.Prot.tblEvents;
		}
	}
}
