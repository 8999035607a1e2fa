using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Common.UI.Helpers;
using Luminar.DAM.AppBase.Interfaces;
using Luminar.DAM.AppBase.ViewModels;
using Luminar.DAM.ViewModels;

namespace Luminar.DAM.AppBase.Models;

/// <summary>
/// Base of the program's main window: shows its view model's content and follows the system
/// accent colour through the window helper.
/// </summary>
public abstract class MainWindowBase : Window
{
    protected MainWindowBase(IMainWindowViewModelBase viewModel, WindowBaseHelper windowHelper)
    {
        ViewModel = viewModel;
        DataContext = viewModel;
        SetBinding(ContentProperty, new Binding(nameof(IMainWindowViewModelBase.MainWindowContent)));

        windowHelper.Attach(this);
        windowHelper.SystemAccentColorChanged += OnSystemAccentColorChanged;
        SourceInitialized += OnSourceInitialized;
        AttachShortcuts();
    }

    public IMainWindowViewModelBase ViewModel { get; }

    /// <summary>
    /// Sizes and places the window before it is first shown.
    /// </summary>
    protected abstract void SetFirstLaunchWindowSettings();

    protected virtual void OnSystemAccentColorChanged(object sender, Color color)
    {
    }

    /// <summary>
    /// Centres the window on the screen's work area; a window with no size yet counts at its
    /// minimum size.
    /// </summary>
    protected void CenterWindowOnScreen()
    {
        var workArea = SystemParameters.WorkArea;
        var width = double.IsNaN(Width) ? Math.Max(ActualWidth, MinWidth) : Width;
        var height = double.IsNaN(Height) ? Math.Max(ActualHeight, MinHeight) : Height;

        WindowStartupLocation = WindowStartupLocation.Manual;
        Left = workArea.Left + (workArea.Width - width) / 2;
        Top = workArea.Top + (workArea.Height - height) / 2;
    }

    /// <summary>
    /// The view model's shortcuts see the keys before the focused element does (the arrows move in
    /// the gallery; space, backslash and Alt); Ctrl+A and Ctrl+D select all the gallery's images or
    /// none. The commands are bound by name, since the shortcuts replace them when they are set up.
    /// </summary>
    private void AttachShortcuts()
    {
        if ((ViewModel as MainWindowViewModelBase)?.ShortcutsViewModel is not ShortcutsViewModel shortcuts)
        {
            return;
        }

        PreviewKeyDown += (_, e) => shortcuts.LastKeyDownChangedCommand?.Execute(e);
        PreviewKeyUp += (_, e) => shortcuts.LastKeyUpChangedCommand?.Execute(e);
        foreach (var (key, command) in new[] { (Key.A, nameof(ShortcutsViewModel.SelectAll)), (Key.D, nameof(ShortcutsViewModel.DeselectAll)) })
        {
            var binding = new KeyBinding { Gesture = new KeyGesture(key, ModifierKeys.Control) };
            BindingOperations.SetBinding(binding, InputBinding.CommandProperty, new Binding(command) { Source = shortcuts });
            InputBindings.Add(binding);
        }
    }

    private void OnSourceInitialized(object sender, EventArgs e)
    {
        SourceInitialized -= OnSourceInitialized;
        SetFirstLaunchWindowSettings();
    }
}
