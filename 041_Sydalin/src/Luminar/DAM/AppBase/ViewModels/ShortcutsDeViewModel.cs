/*
 * Provides the De shortcut layout. Increase, decrease and brush softness use the same bindings as
 * the other variants, rotation uses Ctrl with period and comma, and quick compare fires on Oem2
 * key release.
 */
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.MVVM;
using Luminar.DAM.ViewModels;
using Prism.Events;
using System.Windows.Input;

namespace Luminar.DAM.AppBase.ViewModels;

public class ShortcutsDeViewModel : ShortcutsViewModel
{
    #region Constructors

    /// <summary>
    /// Passes every dependency straight to ShortcutsViewModel.
    /// </summary>
    public ShortcutsDeViewModel(
        IEventAggregator eventAggregator,
        IDispatcher dispatcher,
        IImageComposerStorage composerStorage,
        IInstrumentCollapser collapser,
        IRightPanelNavigationModel rightPanelNavigationModel,
        INavigationManager navigationManager,
        IPluginHelper pluginHelper,
        IToolsFiltersTabStateNotifier toolsFiltersTabStateNotifier)
        : base(eventAggregator, dispatcher, composerStorage, collapser, rightPanelNavigationModel,
            navigationManager, pluginHelper, toolsFiltersTabStateNotifier)
    {

    }

    #endregion

    /// <summary>
    /// Period and comma each carry three bindings, told apart only by modifier: none for increase
    /// and decrease, Ctrl for rotation and Shift for brush softness.
    /// </summary>
    protected override InputBindingCollection GetLocalizableKeyBindings()
    {
        return new InputBindingCollection
        {
            new KeyBinding
            {
                Command = IncreaseCommand,
                Key = Key.OemPeriod
            },
            new KeyBinding
            {
                Command = DecreaseCommand,
                Key = Key.OemComma
            },
            new KeyBinding
            {
                Command = RotateRightCommand,
                Key = Key.OemPeriod,
                Modifiers = ModifierKeys.Control
            },
            new KeyBinding
            {
                Command = RotateLeftCommand,
                Key = Key.OemComma,
                Modifiers = ModifierKeys.Control
            },
            new KeyBinding
            {
                Command = DecreaseBrushSoftnessCommand,
                Key = Key.OemComma,
                Modifiers = ModifierKeys.Shift
            },
            new KeyBinding
            {
                Command = IncreaseBrushSoftnessCommand,
                Key = Key.OemPeriod,
                Modifiers = ModifierKeys.Shift
            }
        };
    }

    /// <summary>
    /// Handles key release for quick compare. Only Oem2 triggers it, and other keys fall through
    /// untouched because the base implementation is not called.
    /// </summary>
    protected override void QuickCompareKeyUpExecute(KeyEventArgs e)
    {
        if (e.Key == Key.Oem2)
        {
            QuickCompare(e);
            // Marks the event handled so later handlers skip this key release.
            e.Handled = true;
        }
    }
}
