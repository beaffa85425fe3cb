/*
 * A WPF user control for one weekday of a time schema, with three text boxes, dependency
 * properties that parent bindings or styles can set, and a method that re-reads one text box's
 * binding source on demand.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BELLEZA
{
    /// <summary>
    /// Interaktionslogik für ucZeitschemaTag.xaml
    /// </summary>
    public partial class ucZeitschemaTag : UserControl
    {
        public ucZeitschemaTag()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Maps a column number to a text box (2 to txtAZ, 3 to txtMaxAZ, 4 to txtPause); any other
        /// value returns without changes.
        /// </summary>
        public void UpdateTargetTB(int pCol)
        {
            TextBox targetTB = null;
            if (pCol == 2) targetTB = this.txtAZ;
            else if (pCol == 3) targetTB = this.txtMaxAZ;
            else if (pCol == 4) targetTB = this.txtPause;
            else return;
            // Throws if the text box's Text is not data-bound, because GetBindingExpression then
            // returns null.
            targetTB.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
        }
        /// <summary>
        /// Defaults to Hidden, so the copy buttons keep their layout space while not shown.
        /// </summary>
        public static readonly DependencyProperty CopyButtonsVisProperty =
        DependencyProperty.Register("CopyButtonsVis", typeof(Visibility), typeof(ucZeitschemaTag),
                                    new PropertyMetadata(Visibility.Hidden));

        public Visibility CopyButtonsVis
        {
            get { return (Visibility)GetValue(CopyButtonsVisProperty); }
            set { SetValue(CopyButtonsVisProperty, value); }
        }
        /// <summary>
        /// Registered without metadata, so it defaults to false.
        /// </summary>
        public static readonly DependencyProperty MaxAZEnabledProperty =
        DependencyProperty.Register("MaxAZEnabled", typeof(Boolean), typeof(ucZeitschemaTag));

        public Boolean MaxAZEnabled
        {
            get { return (Boolean)GetValue(MaxAZEnabledProperty); }
            set { SetValue(MaxAZEnabledProperty, value); }
        }
        public static readonly DependencyProperty WochenTagProperty =
        DependencyProperty.Register("WochenTag", typeof(string), typeof(ucZeitschemaTag));

        public string WochenTag
        {
            get { return (String)GetValue(WochenTagProperty); }
            set { SetValue(WochenTagProperty, value); }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
