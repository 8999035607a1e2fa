/*
 * User control for the overlays panel that loads its markup and exposes one dependency property
 * whose value is an element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace Luminar5.UI.Views.RightPanel.Overlays
{
    /// <summary>
    /// Interaction logic for GetOverlaysControl.xaml
    /// </summary>
    public partial class GetOverlaysControl : UserControl
    {
        /// <summary>
        /// Being a dependency property, it can be set or bound from markup; it defaults to null,
        /// and this code-behind never reads it.
        /// </summary>
        public static readonly DependencyProperty BackgroundBlurElementProperty = DependencyProperty.Register(
            "BackgroundBlurElement", typeof (FrameworkElement), typeof(GetOverlaysControl), new PropertyMetadata(null));
        public FrameworkElement BackgroundBlurElement
        {
            get => (FrameworkElement) GetValue(BackgroundBlurElementProperty);
            set => SetValue(BackgroundBlurElementProperty, value);
        }

        public GetOverlaysControl()
        {
            InitializeComponent();
        }

    }
}
