/*
 * Code-behind whose constructor loads the image settings view's XAML-defined content through
 * InitializeComponent.
 */
using Luminar5.UI.Extensions;
using Luminar5.UI.ViewModels;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Luminar5.UI.Views
{
    /// <summary>
    /// Logika interakcji dla klasy ImageSettingsView.xaml
    /// </summary>
    public partial class ImageSettingsView
    {
        public ImageSettingsView()
        {
            InitializeComponent();
        }
    }
}
