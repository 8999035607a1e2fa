/*
 * Supplies the It shortcut layout by overriding the localizable key bindings of
 * ShortcutsViewModel; the commands themselves come from the base class.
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
/// Adds no state or behavior of its own beyond the bindings below.
/// </summary>
public class DefaultShortcutsItViewModel : ShortcutsViewModel
{
    #region Constructors

    /// <summary>
    /// Forwards all services unchanged to the base class.
    /// </summary>
    public DefaultShortcutsItViewModel(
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
    /// Unmodified period and comma increase and decrease, and Shift with comma and period changes
    /// brush softness. Rotation uses Shift+K and Shift+M, unlike the De and Es variants, which put
    /// it on Ctrl with period and comma.
    /// </summary>
    protected override InputBindingCollection GetLocalizableKeyBindings()
    {
        return new()
        {
            new KeyBinding
            {
                // A new collection is built on each call, so each caller receives its own
                // KeyBinding instances.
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
                Key = Key.K,
                Modifiers = ModifierKeys.Shift
            },
            new KeyBinding
            {
                Command = RotateLeftCommand,
                Key = Key.M,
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
