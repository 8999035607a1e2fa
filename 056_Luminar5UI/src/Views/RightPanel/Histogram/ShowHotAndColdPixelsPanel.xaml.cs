/*
 * User control that loads its markup and exposes IsMouseOverParent, a bindable bool that defaults
 * to false, which a parent can set while the pointer is over it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.Histogram
{
    public partial class ShowHotAndColdPixelsPanel : UserControl
    {
        #region Dependency properties

        public bool IsMouseOverParent
        {
            get { return (bool)GetValue(IsMouseOverParentProperty); }
            set { SetValue(IsMouseOverParentProperty, value); }
        }

        public static readonly DependencyProperty IsMouseOverParentProperty = DependencyProperty.Register(nameof(IsMouseOverParent), typeof(bool), typeof(ShowHotAndColdPixelsPanel), new PropertyMetadata(false));

        #endregion

        public ShowHotAndColdPixelsPanel()
        {
            this.InitializeComponent();
        }
    }
}
