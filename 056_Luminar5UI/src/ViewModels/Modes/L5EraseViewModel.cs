/*
 * Drives the eraser brush. Model events keep a round cursor's hotspot and radius, and the mask
 * visibility, in step with the model, and drawing callbacks from the image view go to the model as
 * strokes. Entering the tool navigates the model and shows a blocking progress message while
 * PrepareEraseAsync runs. Only after that are the control settings loaded, so drawing callbacks
 * exist only once preparation is done. Leaving resets the control settings, hides progress and
 * clears the part-image zoom that was set while the tool was active.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Core.Models.Zoom.Points;
using Common.Cursors.DynamicCursors;
using Common.ImageView.Models;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums.Cursors;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Cursors;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Logics;
using static Common.Infrastructure.Logics.EventContainer;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Common.Extensions;
using Common.MVVM;
using Common.MVVM.Helper;
using Common.UI.Events.KeyDownEvents;
using Luminar5.UI.Models.Modes.Erase;
using Prism.Commands;
using Prism.Events;
using System.Threading.Tasks;
using Common.ImageProcessing.Primitives;
using Luminar5.UI.Enums;
using Common.Localizer.Helpers;

namespace Luminar5.UI.ViewModels.Modes;

public class L5EraseViewModel : ObservableItem, INavigateAwareAsync
{
    private const string InstrumentName = "Erase";
    private readonly L5EraseModel _model;
    private IEventAggregator? _eventAggregator;
    private IImageView? _imageView;
    private readonly IImageViewModel _imageViewModel;
    private IPerformanceLogger _logger;
    /// <summary>
    /// End of the previous stroke, used to join Shift-clicked strokes; set to Empty whenever the
    /// tool is entered.
    /// </summary>
    private ImagePoint _lastPoint;
    /// <summary>
    /// Last point from StartDraw or Drawing, reported to OnStopDraw because StopDraw passes no
    /// point.
    /// </summary>
    private ImagePoint _lastDrawnPoint;

    private DynamicRoundCursor RoundCursor { get; }

    public ICommand MouseWheelCommand => new DelegateCommand<MouseWheelEventArgs>(ChangeBrushSize);

    /// <summary>
    /// Представление управления изображением.
    /// </summary>
    public IImageView? ImageView
    {
        get => _imageView;
        set => SetProperty(ref _imageView, value);
    }

    /// <summary>
    /// Инициализирует экземпляр класса <see cref="L5EraseViewModel"/> с указанной моделью кисти.
    /// </summary>
    /// <param name="model">Модель стирания.</param>
    /// <param name="imageView">Вью управления изображением.</param>
    /// <exception cref="ArgumentNullException">Параметр <paramref name="model"/> имеет значение <c>null</c>.</exception>
    public L5EraseViewModel(L5EraseModel model, IImageView imageView)
    {
        ImageView = imageView.OrThrowIfNull(nameof(imageView));
        _imageViewModel = imageView.ViewModel;
        _model = model.OrThrowIfNull(nameof(model));
        _model.MaskVisibilityChanged += OnMaskVisibilityChanged;
        _model.EraseModeChanged += OnEraseModeChanged;
        _model.BrushSizeChanged += OnBrushSizeChanged;
        RoundCursor = new DynamicRoundCursor();
        // Starts with the erase-mode hotspot; OnEraseModeChanged swaps it when the mode changes.
        RoundCursor.SetHotspot(HotspotType.PixelBorder);

        Init();
    }

    private void Init()
    {
        _logger = LoggersFactory.CreatePerformanceLogger();
        _imageViewModel.IsMaskVisible = false;
        _imageViewModel.IsFillEmptyMask = false;
        _eventAggregator = EventContainer.EventInstance.EventAggregator;
    }

    private void OnEraseModeChanged(BrushModesEnum mode)
    {
        // Recover disables the hotspot, while Erase and any other value use the pixel-border
        // hotspot.
        var type = mode switch
        {
            BrushModesEnum.Erase => HotspotType.PixelBorder,
            BrushModesEnum.Recover => HotspotType.Disabled,
            _ => HotspotType.PixelBorder,
        };
        RoundCursor.SetHotspot(type);
    }

    private void OnBrushSizeChanged(int size)
    {
        RoundCursor.SetRadius(size);
    }

    private void OnMaskVisibilityChanged(bool isMaskVisible)
    {
        _imageViewModel.IsMaskVisible = isMaskVisible;
    }

    private void OnPartImageCurrentChanged(ImageVary imageVary)
    {
        _imageViewModel.PartImageZoom = imageVary;
    }

    private void OnStartDraw(ImagePoint point)
    {
        _model.StartStroke();

        // With Shift held and a previous stroke end known, the stroke first receives that end
        // point, so the new stroke starts where the last one stopped.
        if (InputCaptureHelper.IsShiftKeyPressed() && !_lastPoint.IsEmpty)
        {
            _model.Stroke(_lastPoint);
        }

        _model.Stroke(point);
    }

    private void OnDrawing(ImagePoint point)
    {
        _imageViewModel.IsMaskVisible = true;
        _model.Stroke(point);
    }

    private void OnStopDraw(IReadOnlyCollection<ImagePoint> points)
    {
        // The control passes a one-element array, so Last yields the final drawn point, which is
        // kept for a later Shift-click.
        _lastPoint = points.OrEmptyIfNull().Last();
        _model.StopStroke();
    }

    private IControlSettings CreateControlSettings()
    {
        return new ControlSettings(RoundCursor)
        {
            ControlType = NavigationToViewEnum.EraseTool,
            IsCanQuickCompare = true,
            IsCanSplitCompare = false,
            StartDraw = point => OnStartDraw(_lastDrawnPoint = point),
            StopDraw = () => OnStopDraw(new[] { _lastDrawnPoint }),
            Drawing = point => OnDrawing(_lastDrawnPoint = point),
        };
    }

    private void ChangeBrushSize(MouseWheelEventArgs mouseWheelEventArgs)
    {
        // A wheel delta of 120 becomes 12 after integer division by 10.
        if (InputCaptureHelper.IsShiftKeyPressed())
        {
            _model.SizeChangeWithDelta(mouseWheelEventArgs.Delta / 10);
        }
    }

    /// <inheritdoc/>
    public async Task OnNavigateToAsync()
    {
        _logger.WriteLogStart(InstrumentName + " Launch");

        _model.PartImageCurrentChanged += OnPartImageCurrentChanged;

        await _model.OnNavigateToAsync();
        // Progress is shown only around PrepareEraseAsync.
        _eventAggregator.GetEvent<ShowProgress>().Publish(new BlockingProgressInfo(TranslatorExtension.Translate("Preparing...")));
        await _model.PrepareEraseAsync().FreeContext();
        _eventAggregator.GetEvent<HideProgress>().Publish();
        _imageViewModel.LoadControlSettings(CreateControlSettings());
        _imageViewModel.IsFillEmptyMask = false;

        // Forgets the previous stroke end so that a Shift-click after re-entering doesn't join a
        // stroke from an earlier visit.
        _lastPoint = ImagePoint.Empty;
        _logger.WriteLogEnd(InstrumentName + " Launch");
    }

    /// <inheritdoc/>
    public async Task OnNavigateFromAsync()
    {
        _imageViewModel.ResetControlSettings();
        // HideProgress is published here as well as after preparation, so the overlay is closed
        // when the tool is left.
        _eventAggregator.GetEvent<HideProgress>().Publish();
        await _model.OnNavigateFromAsync().FreeContext();
        _model.PartImageCurrentChanged -= OnPartImageCurrentChanged;
        // Drops the part-image zoom that OnPartImageCurrentChanged set, after its handler has been
        // removed.
        _imageViewModel.PartImageZoom = null;
    }
}
