/*
 * Shows the main application window: it passes the view model and the window helper to the base
 * window and overrides two hooks, the sizing on first launch and the reaction to system accent
 * colour changes.
 */
using System.Windows;
using System.Windows.Media;
using Common.Infrastructure.Logics;
using Common.UI.Colors;
using Common.UI.Helpers;
using Luminar.DAM.AppBase.Interfaces;
using Luminar.DAM.AppBase.Models;
using Luminar.DAM.Core.Settings;
using Prism.Events;

namespace LuminarNeo
{
    public partial class MainWindow : MainWindowBase
    {
        public MainWindow(IMainWindowViewModelBase viewModel, WindowBaseHelper windowHelper) : base(viewModel, windowHelper)
        {
            InitializeComponent();
        }

        protected override void SetFirstLaunchWindowSettings()
        {
            // On first launch the window gets a 1250×700 minimum size, stays resizable and is
            // centred on the screen.
            MinWidth = 1250;
            MinHeight = 700;
            ResizeMode = ResizeMode.CanResize;
            CenterWindowOnScreen();
        }

        protected override void OnSystemAccentColorChanged(object sender, Color color)
        {
            base.OnSystemAccentColorChanged(sender, color);
            // The new accent is handed to the shared brush after the base handling has run.
            SystemAccentColorBrush.OnSystemAccentColorChanged(color);
        }
    }
}
