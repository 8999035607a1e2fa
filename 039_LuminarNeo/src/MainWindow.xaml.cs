/*
 * Main window that passes its view model and helper to the base window; on first launch it sets a
 * 1250 by 700 minimum size, allows resizing and centres itself, and it forwards accent colour
 * changes to SystemAccentColorBrush.
 */
using System.Windows;
using System.Windows.Media;
using Common.UI.Colors;
using Luminar.DAM.AppBase.Interfaces;
using Luminar.DAM.AppBase.Models;

namespace LuminarNeo;

public partial class MainWindow : MainWindowBase
{
    public MainWindow(IMainWindowViewModelBase viewModel, Common.UI.Helpers.WindowBaseHelper windowHelper) : base(viewModel, windowHelper)
    {
        InitializeComponent();
    }

    protected override void SetFirstLaunchWindowSettings()
    {
        MinWidth = 1250d;
        MinHeight = 700d;
        ResizeMode = ResizeMode.CanResize;
        CenterWindowOnScreen();
    }

    protected override void OnSystemAccentColorChanged(object sender, Color color)
    {
        base.OnSystemAccentColorChanged(sender, color);

        // Runs after the base handling, so the shared brush also takes the new colour.
        SystemAccentColorBrush.OnSystemAccentColorChanged(color);
    }
}
