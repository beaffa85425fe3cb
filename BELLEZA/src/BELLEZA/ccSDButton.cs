/*
 * Provides a radio button that carries an extra image in the MyIcon property and takes its look
 * from a style keyed to its own type, not RadioButton's. The static constructor must register the
 * property before the getter and setter can use it.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace BELLEZA {
    /// <summary>
    /// ZE-Software - Steuerelement <--SIEHE NAMESPACE
    /// </summary>
    
    public class ccSDButton : RadioButton {
        //#####################################################################
        // Vom XAML-Editor erkennbar gemachte Eigenschaft(en)
        //---------------------------------------------------------------------
        public static readonly DependencyProperty MyIconProperty;
        //#####################################################################
        // Initialisierung ---> WICHTIG!!
        //---------------------------------------------------------------------
        static ccSDButton () {
            // Registered without metadata, so MyIcon defaults to null and has no change callback.
            MyIconProperty = DependencyProperty.Register("MyIcon", typeof (ImageSource), typeof (ccSDButton));
            // Makes WPF look for the default style under typeof(ccSDButton). Without this the
            // control keeps the plain RadioButton template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ccSDButton), new FrameworkPropertyMetadata(typeof(ccSDButton)));
        }
        //#####################################################################

        public ImageSource MyIcon {
            // Returns the effective value, which is null until something sets or binds it.
            get { return (ImageSource) GetValue(MyIconProperty); }
            set { SetValue(MyIconProperty, value); }
        }
    }
}
