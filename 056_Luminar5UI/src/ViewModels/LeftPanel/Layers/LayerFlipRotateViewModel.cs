/*
 * Provides undoable horizontal and vertical flip commands for the current layer. Each command
 * captures the current layer and records a single delegate with the history service as both the do
 * and the undo action. That delegate selects the layer by Id, flips it, dumps composer state and
 * sends an analytics event naming the direction.
 */
#nullable enable
using Common.Core.Interfaces.History;
using Common.Core.Models.History;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Logics.Special;
using Common.ImageProcessing.Primitives;
using Common.UI.Extensions;
using Common.Web.Helpers;
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;
using System.Threading.Tasks;

namespace Luminar5.UI.ViewModels.LeftPanel.Layers;

public class LayerFlipRotateViewModel : BaseFilterItem
{
    #region Private Fields

    private readonly IImageComposerStorage _composerStorage;
    private readonly IImageOperationManager _historyService;
    private readonly IHistoryNavigator _historyNavigator;
    private DelegateCommand? _flipHorizontalCommand;
    private DelegateCommand? _flipVerticalCommand;

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the flip horizontal command.
    /// </summary>
    public DelegateCommand FlipHorizontalCommand => _flipHorizontalCommand ??= new DelegateCommand(FlipHorizontalCommandExecute);

    /// <summary>
    /// Gets the flip vertical command.
    /// </summary>
    public DelegateCommand FlipVerticalCommand => _flipVerticalCommand ??= new DelegateCommand(FlipVerticalCommandExecute);

    #endregion

    #region Constructors

    public LayerFlipRotateViewModel(
        IImageComposerStorage imageComposerStorage,
        IImageOperationManager historyService,
        IHistoryNavigator historyNavigator)
    {
        _composerStorage = imageComposerStorage;
        _historyService = historyService;
        _historyNavigator = historyNavigator;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Executes the FlipHorizontalCommand.
    /// </summary>
    public void FlipHorizontalCommandExecute()
    {
        // Both CurrentImageComposer and CurrentLayer may be null.
        var layer = _composerStorage?.CurrentImageComposer?.CurrentLayer;
        // With no composer or no current layer, the command does nothing and no history entry is
        // recorded.
        if (layer != null)
        {
            var doFunc = () =>
            {
                FlipHorizontal(layer.Id);
                return Task.CompletedTask;
            };

            // The same delegate serves as undo, so undoing flips the layer again in the same
            // direction.
            _historyService.RecordAction(doFunc, doFunc);
        }
    }

    /// <summary>
    /// Executes the FlipVerticalCommand.
    /// </summary>
    public void FlipVerticalCommandExecute()
    {
        var layer = _composerStorage?.CurrentImageComposer?.CurrentLayer;
        if (layer != null)
        {
            var doFunc = () =>
            {
                FlipVertical(layer.Id);
                return Task.CompletedTask;
            };

            // Same pattern as the horizontal flip: undo repeats the vertical flip on the captured
            // layer.
            _historyService.RecordAction(doFunc, doFunc);
        }
    }

    #endregion

    private void FlipVertical(string layerId)
    {
        // Selecting by Id first makes CurrentLayer below the layer captured when the command ran,
        // including during undo and redo.
        _historyNavigator.SelectLayer(layerId);

        var layer = _composerStorage?.CurrentImageComposer.CurrentLayer;
        if (layer != null)
        {
            layer.FlipVertically();
            _composerStorage?.CurrentImageComposer?.DumpState();
            Analytics.Send(AnalyticsEventsEnum.ActionInvokedEdit, "Vertical");
        }
    }

    private void FlipHorizontal(string layerId)
    {
        _historyNavigator.SelectLayer(layerId);

        // Same sequence as FlipVertical, apart from the flip direction and the analytics label.
        var layer = _composerStorage?.CurrentImageComposer.CurrentLayer;
        if (layer != null)
        {
            layer.FlipHorizontally();
            _composerStorage?.CurrentImageComposer?.DumpState();
            Analytics.Send(AnalyticsEventsEnum.ActionInvokedEdit, "Horizontal");
        }
    }
}
