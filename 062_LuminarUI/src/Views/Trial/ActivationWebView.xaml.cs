/*
 * Code-behind that only loads its XAML; content and behavior come from the markup and its data
 * context.
 */
using System.Windows;
using System.Windows.Controls;
using Luminar.UI.ViewModels;
using Luminar.UI.ViewModels.Onboarding.Scenarios;

namespace Luminar.UI.Views.Trial
{
    public partial class ActivationWebView : UserControl
    {
        public ActivationWebView()
        {
            InitializeComponent();
        }
    }
}
