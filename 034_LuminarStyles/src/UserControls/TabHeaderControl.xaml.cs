/*
 * A UserControl exposing a string TabHeader dependency property, so markup can bind or style the
 * header text.
 */
using System.Windows;
using System.Windows.Controls;

namespace Luminar.Styles.UserControls
{
    public partial class TabHeaderControl : UserControl
    {
        public string TabHeader
        {
            get => (string)GetValue(TabHeaderProperty);
            set => SetValue(TabHeaderProperty, value);
        }

        /// <summary>
        /// The string.Empty default means an unset TabHeader reads as empty, not null.
        /// </summary>
        public static readonly DependencyProperty TabHeaderProperty =
            DependencyProperty.Register("TabHeader",
                typeof(string), typeof(TabHeaderControl),
                new PropertyMetadata(string.Empty));

        public TabHeaderControl()
        {
            InitializeComponent();
        }
    }
}
