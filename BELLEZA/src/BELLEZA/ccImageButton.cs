/*
 * Defines a Button subclass with two dependency properties, an icon image and the icon's margin,
 * for its template to bind to. The static constructor registers them and overrides the default
 * style key so that the style keyed by ccImageButton is applied.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BELLEZA
{
	public class ccImageButton : Button
	{
		public static readonly DependencyProperty MyIconMarginProperty;
		public static readonly DependencyProperty MyIconProperty;

		public ccImageButton()
		{
			Margin = new Thickness(0);
		}

		static ccImageButton()
		{
			// When no icon margin is set, the default is 2 units at the bottom only.
			MyIconMarginProperty = DependencyProperty.Register ("MyIconMargin", typeof(Thickness), typeof(ccImageButton),
																new PropertyMetadata(new Thickness(0,0,0,2)));
			MyIconProperty = DependencyProperty.Register ("MyIcon", typeof(ImageSource), typeof(ccImageButton));
			DefaultStyleKeyProperty.OverrideMetadata (typeof (ccImageButton), new FrameworkPropertyMetadata (typeof (ccImageButton)));
		}

		public Thickness MyIconMargin
		{
			get { return (Thickness)this.GetValue(MyIconMarginProperty); }
			set { this.SetValue(MyIconMarginProperty, value); }
		}

		public ImageSource MyIcon
		{
			get { return (ImageSource)this.GetValue(MyIconProperty); }
			set { this.SetValue(MyIconProperty, value); }
		}
	}
}
