/*
 * Code-behind for a WPF window: the constructor builds the content defined in XAML, and on load
 * the window looks up its dsStammdaten data set from the resource tree.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;



namespace BELLEZA
{
    /// <summary>
    /// Interaktionslogik für Window1.xaml
    /// </summary>
    public partial class Window1 : System.Windows.Window
    {
        public Window1()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // FindResource searches this element, its ancestors and then the application
            // resources, and throws if the key is not found; the cast throws if the resource has
            // another type.
            dsStammdaten dsSt = (dsStammdaten)this.FindResource("dsStammdaten");
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
        }

        
    }
}
