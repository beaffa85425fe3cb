/*
 * A RadioButton variant that registers a MyIcon image dependency property for its template to bind
 * to and overrides the default style key so that the style keyed by ccTOCButton is applied.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BELLEZA
{
	public class ccTOCButton : RadioButton
	{
		public static readonly DependencyProperty MyIconProperty;

		static ccTOCButton()
		{
			MyIconProperty = DependencyProperty.Register ("MyIcon", typeof(ImageSource), typeof(ccTOCButton));
			DefaultStyleKeyProperty.OverrideMetadata (typeof (ccTOCButton), new FrameworkPropertyMetadata (typeof (ccTOCButton)));
		}

		public ImageSource MyIcon
		{
			get { return (ImageSource)this.GetValue(MyIconProperty); }
			set { this.SetValue(MyIconProperty, value); }
		}
	}
}
