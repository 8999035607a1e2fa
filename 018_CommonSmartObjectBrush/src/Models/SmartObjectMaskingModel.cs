/*
 * Routes smart-object masking actions from the view to the current image composer. A click toggles
 * the object under the point in the mask, records a SmartObject history operation and raises the
 * filter-mask-changed notification. Hover preview and preview cancelling touch only the composer.
 * When no composer is current, the composer calls are skipped, but a click still records history
 * and raises the notification. Leaving the view finishes the brush through the brush manager
 * before the base model's own navigation handling runs.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using Common.Core.DataModels;
using Common.Core.EventArguments;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Brush;
using Common.Core.Models.Brush;
using Common.ImageProcessing.Common;
using Common.ImageProcessing.Masking;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.MVVM;
using MiplWrapper;

namespace Common.SmartObjectBrush.Models;

public interface ISmartObjectMaskingModel : IBrushModel, INavigateAwareExtended
{
    public void ToggleOnPoint(Point point);

    public void PreviewOnPoint(Point point);

    public void CancelPreview();
}

public class SmartObjectMaskingModel : BaseBrushModel, ISmartObjectMaskingModel
{
    private readonly IBrushHistoryManager _brushHistoryManager;
    private readonly IImageComposerStorage _composerStorage;
    private readonly IBrushManager _brushManager;
    private readonly IUIController _uiController;

    #region Ctor

    public SmartObjectMaskingModel(IRenderManager renderManager,
        IBrushHistoryManager brushHistoryManager,
        IImageComposerStorage composerStorage,
        IBrushManager brushManager,
        IUIController uiController)
        : base(renderManager)
    {
        _brushHistoryManager = brushHistoryManager;
        _composerStorage = composerStorage;
        _brushManager = brushManager;
        _uiController = uiController;
    }

    #endregion

    public void ToggleOnPoint(Point point)
    {
        // The WPF point's X and Y go straight into an Offset with no conversion, so callers must
        // pass coordinates in the composer's space.
        _composerStorage.CurrentImageComposer?.ToggleObjectAtPoint(new ImageProcessing.Primitives.Offset(point.X, point.Y));
        _brushHistoryManager.AddOperation(MaskingType.SmartObject);
        _uiController.RaiseFilterMaskChanged();
    }

    public void PreviewOnPoint(Point point)
    {
        // A preview adds no history entry and raises no mask notification; CancelPreview is its
        // counterpart.
        _composerStorage.CurrentImageComposer?.PreviewObjectAtPoint(new ImageProcessing.Primitives.Offset(point.X, point.Y));
    }

    public void CancelPreview()
    {
        _composerStorage.CurrentImageComposer?.CancelMaskingPreview();
    }

    public override void OnNavigateFrom(NavigationToViewEnum destinationMode)
    {
        // The brush is finished before the base handler runs, and both receive the same
        // destination mode.
        _brushManager.FinishBrush(destinationMode);
        base.OnNavigateFrom(destinationMode);
    }
}
