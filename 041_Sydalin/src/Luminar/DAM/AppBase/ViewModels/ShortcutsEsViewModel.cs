/*
 * Provides the Es shortcut layout, identical to ShortcutsDeViewModel: period and comma increase
 * and decrease, rotation uses Ctrl, brush softness uses Shift, and quick compare fires on Oem2 key
 * release.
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

public class ShortcutsEsViewModel : ShortcutsViewModel
{
    #region Constructors

    /// <summary>
    /// All dependencies go unchanged to the base constructor, and this class holds no fields.
    /// </summary>
    public ShortcutsEsViewModel(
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
    /// Builds a fresh collection on every call. Keys that repeat are told apart only by modifier;
    /// for example, Ctrl+period rotates right while Shift+period raises softness.
    /// </summary>
    protected override InputBindingCollection GetLocalizableKeyBindings()
    {
        return new()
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
    /// Overrides quick compare so that only releasing Oem2 triggers it. Any other key is ignored
    /// and left unhandled, since the base is not called.
    /// </summary>
    protected override void QuickCompareKeyUpExecute(KeyEventArgs e)
    {
        if (e.Key == Key.Oem2)
        {
            QuickCompare(e);
            // Setting Handled stops the release from reaching further handlers.
            e.Handled = true;
        }
    }
}
