using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Common.Infrastructure.Logics;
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
    /// The shortcuts' commands on the main window's keys: the gestures the menus print beside their
    /// items, and the usual keys of a Windows editor for the rest; a command that this editor
    /// handles nowhere (the filters catalogue, full screen, the older editor's transform) has no
    /// key. The keys that differ between keyboard layouts (brackets) are put on the window by the
    /// shortcuts themselves.
    /// </summary>
    private static readonly (Key Key, ModifierKeys Modifiers, string Command)[] ShortcutKeys =
    {
        (Key.D0, ModifierKeys.None, nameof(ShortcutsViewModel.SetUnrated)),
        (Key.D1, ModifierKeys.None, nameof(ShortcutsViewModel.SetOneStar)),
        (Key.D2, ModifierKeys.None, nameof(ShortcutsViewModel.SetTwoStar)),
        (Key.D3, ModifierKeys.None, nameof(ShortcutsViewModel.SetThreeStar)),
        (Key.D4, ModifierKeys.None, nameof(ShortcutsViewModel.SetFourStar)),
        (Key.D5, ModifierKeys.None, nameof(ShortcutsViewModel.SetFiveStar)),
        (Key.D6, ModifierKeys.None, nameof(ShortcutsViewModel.SetRedLabel)),
        (Key.D7, ModifierKeys.None, nameof(ShortcutsViewModel.SetYellowLabel)),
        (Key.D8, ModifierKeys.None, nameof(ShortcutsViewModel.SetGreenLabel)),
        (Key.D9, ModifierKeys.None, nameof(ShortcutsViewModel.SetBlueLabel)),
        (Key.P, ModifierKeys.None, nameof(ShortcutsViewModel.SetFlagged)),
        (Key.X, ModifierKeys.None, nameof(ShortcutsViewModel.SetRejected)),
        (Key.U, ModifierKeys.None, nameof(ShortcutsViewModel.SetUnflagged)),
        (Key.A, ModifierKeys.Control, nameof(ShortcutsViewModel.SelectAll)),
        (Key.D, ModifierKeys.Control, nameof(ShortcutsViewModel.DeselectAll)),
        (Key.Z, ModifierKeys.Control, nameof(ShortcutsViewModel.Undo)),
        (Key.Y, ModifierKeys.Control, nameof(ShortcutsViewModel.Redo)),
        (Key.O, ModifierKeys.Control, nameof(ShortcutsViewModel.OpenImageCommand)),
        (Key.E, ModifierKeys.Control | ModifierKeys.Shift, nameof(ShortcutsViewModel.ExportCommand)),
        (Key.P, ModifierKeys.Control, nameof(ShortcutsViewModel.PrintImageCommand)),
        (Key.B, ModifierKeys.Control, nameof(ShortcutsViewModel.BatchProcessingCommand)),
        (Key.Q, ModifierKeys.Control, nameof(ShortcutsViewModel.CloseApp)),
        (Key.S, ModifierKeys.Control | ModifierKeys.Shift, nameof(ShortcutsViewModel.SyncAdjustmentCommand)),
        (Key.C, ModifierKeys.Control, nameof(ShortcutsViewModel.CopyAdjustmentCommand)),
        (Key.V, ModifierKeys.Control, nameof(ShortcutsViewModel.PasteAdjustmentCommand)),
        (Key.R, ModifierKeys.Control | ModifierKeys.Shift, nameof(ShortcutsViewModel.ResetAdjustmentCommand)),
        (Key.OemPlus, ModifierKeys.Control, nameof(ShortcutsViewModel.ZoomIn)),
        (Key.OemMinus, ModifierKeys.Control, nameof(ShortcutsViewModel.ZoomOut)),
        (Key.D1, ModifierKeys.Control, nameof(ShortcutsViewModel.Zoom100Command)),
        (Key.D0, ModifierKeys.Control, nameof(ShortcutsViewModel.FitToScreenCommand)),
        (Key.B, ModifierKeys.None, nameof(ShortcutsViewModel.BrushModeCommand)),
        (Key.C, ModifierKeys.None, nameof(ShortcutsViewModel.CropCommand)),
        (Key.G, ModifierKeys.None, nameof(ShortcutsViewModel.RadialModeCommand)),
        (Key.S, ModifierKeys.None, nameof(ShortcutsViewModel.CloneCommand)),
        (Key.E, ModifierKeys.None, nameof(ShortcutsViewModel.EraseCommand)),
        (Key.I, ModifierKeys.Control, nameof(ShortcutsViewModel.InvertMaskCommand)),
        (Key.J, ModifierKeys.None, nameof(ShortcutsViewModel.ShowClippingCommand)),
        (Key.I, ModifierKeys.None, nameof(ShortcutsViewModel.ImageInfoCommand)),
        (Key.F5, ModifierKeys.None, nameof(ShortcutsViewModel.LibraryCommand)),
        (Key.F7, ModifierKeys.None, nameof(ShortcutsViewModel.EditCommand)),
        (Key.Tab, ModifierKeys.None, nameof(ShortcutsViewModel.ChangePanelsVisibilityCommand)),
        (Key.Y, ModifierKeys.None, nameof(ShortcutsViewModel.QuickCompareCommand)),
    };

    /// <summary>
    /// The view model's shortcuts see the keys before the focused element does (the arrows move in
    /// the gallery; space, backslash and Alt), but for while the licence holds the program; the keys
    /// above run their commands, those without Ctrl
    /// only while no text box has the focus (there they are typed), and none while the licence holds
    /// the program at its licence screens. The commands are bound by name, since the shortcuts replace
    /// them when they are set up.
    /// </summary>
    private void AttachShortcuts()
    {
        if ((ViewModel as MainWindowViewModelBase)?.ShortcutsViewModel is not ShortcutsViewModel shortcuts)
        {
            return;
        }

        PreviewKeyDown += (_, e) => { if (!NavigationManager.Instance.IsLockedByLicense) shortcuts.LastKeyDownChangedCommand?.Execute(e); };
        PreviewKeyUp += (_, e) => { if (!NavigationManager.Instance.IsLockedByLicense) shortcuts.LastKeyUpChangedCommand?.Execute(e); };
        foreach (var (key, modifiers, command) in ShortcutKeys)
        {
            var binding = new InputBinding(ApplicationCommands.NotACommand, new ShortcutGesture(key, modifiers));
            BindingOperations.SetBinding(binding, InputBinding.CommandProperty, new Binding(command) { Source = shortcuts });
            InputBindings.Add(binding);
        }
    }

    private sealed class ShortcutGesture : InputGesture
    {
        private readonly Key _key;
        private readonly ModifierKeys _modifiers;

        public ShortcutGesture(Key key, ModifierKeys modifiers)
        {
            _key = key;
            _modifiers = modifiers;
        }

        public override bool Matches(object targetElement, InputEventArgs inputEventArgs) =>
            inputEventArgs is KeyEventArgs e && e.Key == _key && Keyboard.Modifiers == _modifiers &&
            (_modifiers.HasFlag(ModifierKeys.Control) || Keyboard.FocusedElement is not TextBoxBase) &&
            !NavigationManager.Instance.IsLockedByLicense;
    }

    private void OnSourceInitialized(object sender, EventArgs e)
    {
        SourceInitialized -= OnSourceInitialized;
        SetFirstLaunchWindowSettings();
    }
}
