/*
 * Supplies the shortcuts for the French keyboard layout by overriding the base shortcuts view
 * model's localizable bindings. Everything else, including quick compare key handling, is
 * inherited from the base class unchanged.
 */
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Luminar.DAM.ViewModels;
using Prism.Events;
using System.Windows.Input;

namespace Luminar.DAM.AppBase.ViewModels;

/// <summary>
/// Keyboard shortcuts for the French keyboard layout.
/// </summary>
public class ShortcutsFrViewModel : ShortcutsViewModel
{
    #region Constructors

    /// <summary>
    /// Passes all eight dependencies straight to the base class and adds no state of its own.
    /// </summary>
    public ShortcutsFrViewModel(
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
    { }

    #endregion

    /// <summary>
    /// Rotation uses Shift+W and Shift+Q. Shift+Comma and Shift+Period stay reserved for brush
    /// softness, so these keys must not overlap them.
    /// </summary>
    protected override InputBindingCollection GetLocalizableKeyBindings()
    {
        // Each call builds a new collection of six bindings. No two bindings share the same key
        // and modifier pair. For example, Comma appears once with no modifier and once with Shift.
        return new()
        {
            new KeyBinding
            {
                // Period and Comma with no modifier step a value up or down. With Shift, the same
                // keys form separate gestures, which the last two bindings use.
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
                Key = Key.W,
                Modifiers = ModifierKeys.Shift
            },
            new KeyBinding
            {
                Command = RotateLeftCommand,
                Key = Key.Q,
                Modifiers = ModifierKeys.Shift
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
}
