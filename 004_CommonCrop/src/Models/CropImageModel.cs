using Common.Core;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Core.Models.History;
using Common.Core.Models.Instruments.Settings;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.CropEvents;
using Common.Infrastructure.Events.FlipRotateEvents;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Models.FlipRotate;
using Common.Localizer.Helpers;
using MiplWrapper;
using Prism.Events;
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Unity;
using TopToolbarEnabledEvents = Common.Infrastructure.Events.TopToolbarEnabledEvents;
using CropAdjustment = Common.Core.DataModels.CropAdjustment;
using ImageCropAdjustment = Common.ImageProcessing.Primitives.CropAdjustment;


namespace Common.Crop.Models
{
    /// <summary>
    /// Links the crop views to the event aggregator: "Changing" events come in and are passed to
    /// the delegate fields, and "Changed" methods publish the result back out.
    /// </summary>
    public class CropImageModel : IInstrumentModel
    {
        private readonly IUIController _uiController;
        private readonly ILayersManager _layersManager;
        protected readonly IEventAggregator _eventAggregator;

        private IImageDocument _document;
        private SubscriptionToken _flipRotateSubscription;
        private FlipRotateInfo _flipRotateInfo;

        /// <summary>
        /// The delegate fields are set by whichever view owns the crop; any that stay null are
        /// skipped when invoked.
        /// </summary>
        public Action<CropMode> CropModeChanging;

        public Action<int> CropWidthChanging;

        public Action<int> CropHeightChanging;

        public Action<double> CropAngleChanging;

        public Action<bool> CropAngleIsChanging;

        public Action<bool> CropIsGoldenRatioChanging;

        public Action<bool> CropAngleManipulationChanged;

        public Action ResetCrop;

        public Action RotateCrop;

        public Func<CropAdjustment> GetActualCropAdjustment;

        public Func<CropAdjustment> GetInitialCropAdjustment;

        public Func<BitmapSource, BitmapSource> GetCropImage;

        public Action<FlipRotateInfo> FlipRotateChanged;

        /// <summary>
        /// Raised on every crop model when the crop control has its image (true) or is left (false).
        /// </summary>
        public event Action<bool> CropControlLoaded;

        /// <summary>
        /// Raised on every crop model when the crop on the crop control comes to differ from the
        /// crop it was opened with (true), or to match it again (false).
        /// </summary>
        public event Action<bool> ModifiedChanged;

        /// <summary>
        /// Raised when the image's crop was set here, or its edit changed from outside, so the
        /// crop tool reads IsCropChanged again.
        /// </summary>
        public event Action UpdateIsCropChanged;

        /// <summary>
        /// Raised with the crop that was set on the image.
        /// </summary>
        public event Action<ImageCropAdjustment> CropChanged;

        public bool IsModified { get; private set; }

        /// <summary>
        /// The current image's composer; the container sets it on the crop panels' model.
        /// </summary>
        [Dependency]
        public IImageComposerStorage ImageComposerStorage { get; set; }

        public bool IsImageTutorial => ImageComposerStorage?.CurrentImageComposer?.IsImageTutorial ?? false;

        /// <summary>
        /// The tools' descriptions; the container sets it on the crop panels' model.
        /// </summary>
        [Dependency]
        public IDescriptionInfoProvider DescriptionInfoProvider { get; set; }

        /// <summary>
        /// The edited image's history, in which a crop set on the composer is one step; the
        /// container sets it on the crop panels' model.
        /// </summary>
        [Dependency]
        public IImageOperationManager ImageOperations { get; set; }

        public FilterType FilterType => FilterType.Crop;

        /// <summary>
        /// The crop is no paid tool: neither the licence nor the extensions lock it.
        /// </summary>
        public bool IsFilterTypeInLockedTools => false;

        /// <summary>
        /// The crop works on no edit and paints no mask.
        /// </summary>
        public string EditId => string.Empty;

        public IInstrumentBrushSettings BrushSettings { get; } = new InstrumentBrushSettings();

                public CropImageModel(IUIController uiController, ILayersManager layersManager)
        {
            _uiController = uiController ?? throw new ArgumentNullException(nameof(uiController));
            _layersManager = layersManager ?? throw new ArgumentNullException(nameof(layersManager));
            _eventAggregator = EventContainer.EventInstance.EventAggregator;

            Init();
        }

        /// <summary>
        /// Entering crop mode: zoom and compare are turned off, hot and cold pixels are backed up,
        /// and flip/rotate changes are listened for. NavigateFrom undoes the backup and the
        /// subscription.
        /// </summary>
        public void NavigateTo(IImageDocument document)
        {
            _document = document;
            _layersManager.SetCurrentModeLayout(document);

            _eventAggregator.GetEvent<TopToolbarEnabledEvents.ZoomEnabled>().Publish(false);
            _eventAggregator.GetEvent<TopToolbarEnabledEvents.CompareEnabled>().Publish(false);
            _eventAggregator.GetEvent<TopToolbarEnabledEvents.QuickCompareEnabled>().Publish(false);

            _document?.LayersService.BackupDisableColdHotPixels(document);

            // The token is kept so NavigateFrom can remove exactly this subscription.
            _flipRotateSubscription = _eventAggregator.GetEvent<FlipRotateChanged>().Subscribe(FlipRotateChangedEvent);
        }

        public void CropModeChanged(CropMode cropMode)
        {
            _eventAggregator.GetEvent<CropModeChangedEvent>().Publish(cropMode);
        }

        public void RaiseCropModeChangingEvent(CropMode cropMode)
        {
            _eventAggregator.GetEvent<CropModeChangingEvent>().Publish(cropMode);
        }

        public void RaiseRotateCrop()
        {
            _eventAggregator.GetEvent<CropRotateEvent>().Publish();
        }

        public void CropControlLoadedChanged(bool isLoaded)
        {
            _eventAggregator.GetEvent<CropRotateEvent>().Subscribe(() => RotateCrop?.Invoke(), ThreadOption.UIThread);
            _eventAggregator.GetEvent<CropControlLoadedEvent>().Publish(isLoaded);
            // A crop control that is left has nothing more to apply.
            _eventAggregator.GetEvent<CropModifiedEvent>().Publish(isLoaded && IsCropAdjusted());
        }

        /// <summary>
        /// Sets the crop control back to the whole image, on every crop view.
        /// </summary>
        public void OnCropReset()
        {
            _eventAggregator.GetEvent<CropResetEvent>().Publish(true);
        }

        /// <summary>
        /// Takes the crop off: the crop views go back to the whole image, and so does the image's
        /// own crop.
        /// </summary>
        public void Reset()
        {
            OnCropReset();
            var composer = ImageComposerStorage?.CurrentImageComposer;
            if (IsImageCropChanged(composer))
            {
                var size = composer.GetImageSize();
                SetImageCrop(composer, new ImageCropAdjustment(size.Width, size.Height));
            }
        }

        /// <summary>
        /// True when the crop being made differs from the one the crop view opened with, or the
        /// image is cropped, turned or flipped.
        /// </summary>
        public bool IsCropChanged()
        {
            return IsModified || IsFlipRotateChanged() || IsImageCropChanged(ImageComposerStorage?.CurrentImageComposer);
        }

        /// <summary>
        /// The crop tool's edit is changed when the image is cropped, turned or flipped.
        /// </summary>
        public bool IsFilterChanged() => IsCropChanged();

        /// <summary>
        /// True when the image is flipped or turned: as its document says, or else as the last
        /// flip or rotate the crop models were told of.
        /// </summary>
        public bool IsFlipRotateChanged()
        {
            var flipRotateInfo = _document?.ImageStorage?.FlipRotateInfo ?? _flipRotateInfo;
            return flipRotateInfo != null && flipRotateInfo.GetImageOrientation() != ImageOrientationEnum.kMiplImageOrientationNormal;
        }

        /// <summary>
        /// Asks the engine for the crop that composes the image best, and sets it on the image.
        /// </summary>
        public void GetAutoCropRect()
        {
            _ = GetAutoCropRectAsync();
        }

        /// <summary>
        /// Ends once the engine's crop is set on the image (at once with no image). The tool offers
        /// it only where no fixed ratio is chosen, so no aspect is asked for.
        /// </summary>
        public Task GetAutoCropRectAsync()
        {
            var composer = ImageComposerStorage?.CurrentImageComposer;
            if (composer?.CurrentLayer == null)
            {
                return Task.CompletedTask;
            }

            var cropSet = new TaskCompletionSource<bool>();

            void OnRect(IntRect rect)
            {
                composer.AutoCropRectChanged -= OnRect;
                SetImageCrop(composer, new ImageCropAdjustment
                {
                    CropSize = rect.Size,
                    CropLocation = new IntPoint(rect.X, rect.Y),
                    CropCenter = new IntPoint(rect.X + rect.Width / 2, rect.Y + rect.Height / 2),
                });
                cropSet.TrySetResult(true);
            }

            composer.AutoCropRectChanged += OnRect;
            composer.GetAutoCropRect(composer.CurrentLayer.Id, 0, 0, composer.GetImageSize());
            return cropSet.Task;
        }

        /// <summary>
        /// As GetAutoHorizonAngle; ends once the angle has turned the crop views (at once with no
        /// image).
        /// </summary>
        public Task GetAutoHorizonAngleAsync()
        {
            var composer = ImageComposerStorage?.CurrentImageComposer;
            if (composer?.CurrentLayer == null)
            {
                return Task.CompletedTask;
            }

            var angleSet = new TaskCompletionSource<bool>();

            void OnAngle(float angle)
            {
                composer.AutoHorizonAngleChanged -= OnAngle;
                _eventAggregator.GetEvent<CropAngleChangingEvent>().Publish(angle);
                angleSet.TrySetResult(true);
            }

            composer.AutoHorizonAngleChanged += OnAngle;
            composer.GetAutoHorizonAngle(composer.CurrentLayer.Id);
            return angleSet.Task;
        }

        public void SendAnalyticsEvent(AnalyticsEventsEnum analyticsEvent, object additionalData = null)
        {
        }

        public IDescriptionInfo GetDescriptionInfo(FilterType filterType)
        {
            return DescriptionInfoProvider?.GetDescriptionInfo(filterType);
        }

        public void PrepareModelForEditMask()
        {
        }

        public void NavigateToMask()
        {
        }

        public void NavigateToAdjustments(int previousFilterTabIndex, int filterTabIndex)
        {
        }

        public void NavigateToSunRays()
        {
        }

        public void OnEditUpdated()
        {
            UpdateIsCropChanged?.Invoke();
        }

        /// <summary>
        /// The image's crop, when it cuts, turns or flips the image.
        /// </summary>
        private static bool IsImageCropChanged(IImageComposer composer)
        {
            var crop = composer?.GetFinalCropDescription();
            return crop != null && !crop.IsDefault() && crop.IsCropAdjustmentChanged(composer.GetImageSize());
        }

        /// <summary>
        /// The crop is set on the image as one step of its history, which undo takes back.
        /// </summary>
        private void SetImageCrop(IImageComposer composer, ImageCropAdjustment crop)
        {
            var before = composer.GetFinalCropDescription();
            Task SetCrop(Common.ImageProcessing.Primitives.ICropAdjustment value)
            {
                composer.SetCropDescription(value);
                UpdateIsCropChanged?.Invoke();
                return Task.CompletedTask;
            }

            ImageOperations.RecordAction(() => SetCrop(crop), () => SetCrop(before));
            CropChanged?.Invoke(crop);
        }

        /// <summary>
        /// Only the model whose view holds the crop can tell; the others have no crop to compare.
        /// </summary>
        private bool IsCropAdjusted()
        {
            var initial = GetInitialCropAdjustment?.Invoke();
            return initial != null && !Equals(GetActualCropAdjustment?.Invoke(), initial);
        }

        private void UpdateIsModified()
        {
            if (GetInitialCropAdjustment?.Invoke() != null)
            {
                _eventAggregator.GetEvent<CropModifiedEvent>().Publish(IsCropAdjusted());
            }
        }

        /// <summary>
        /// Asks the engine for the angle that levels the current layer's horizon; the angle it
        /// gives turns the crop on every crop view, as a change of angle made in the panel does.
        /// </summary>
        public void GetAutoHorizonAngle()
        {
            var composer = ImageComposerStorage?.CurrentImageComposer;
            if (composer?.CurrentLayer == null)
            {
                return;
            }

            void OnAngle(float angle)
            {
                composer.AutoHorizonAngleChanged -= OnAngle;
                _eventAggregator.GetEvent<CropAngleChangingEvent>().Publish(angle);
            }

            composer.AutoHorizonAngleChanged += OnAngle;
            composer.GetAutoHorizonAngle(composer.CurrentLayer.Id);
        }

                public void CropAngleChanged(double angle)
        {
            _eventAggregator.GetEvent<CropAngleChangedEvent>().Publish(angle);
            UpdateIsModified();
        }

        public void CropWidthChanged(int width)
        {
            _eventAggregator.GetEvent<CropWidthChangedEvent>().Publish(width);
            UpdateIsModified();
        }

        public void CropHeightChanged(int height)
        {
            _eventAggregator.GetEvent<CropHeightChangedEvent>().Publish(height);
            UpdateIsModified();
        }

        public void CropIsGoldenRatioChanged(bool isGoldenRatio)
        {
            _eventAggregator.GetEvent<CropIsGoldenRatioChangedEvent>().Publish(isGoldenRatio);
        }

        /// <summary>
        /// Resets golden ratio guides and the angle-changing state to off on the subscribed views.
        /// </summary>
        public void InitDefaultSettings()
        {
            RaiseCropIsGoldenRatioChanging(false);
            RaiseCropAngleIsChanging(false);
        }

        public IImageDocument GetImageDocument()
        {
            return _document;
        }

        /// <summary>
        /// Without a document the image is the current composer's: its size before the crop, and
        /// the crop it is shown with (null with no composer).
        /// </summary>
        public IntSize GetImageSize() => ImageComposerStorage?.CurrentImageComposer?.GetImageSize() ?? IntSize.Empty;

        public Common.ImageProcessing.Primitives.ICropAdjustment GetImageCrop() => ImageComposerStorage?.CurrentImageComposer?.GetFinalCropDescription();

        public Task<ImageVary> GetImageWithoutCrop()
        {
            var document = GetImageDocument();
            return document.CropService.GetFitToScreenWithoutCropAsync(document);
        }

        public void RaiseShowCropProgress()
        {
            _eventAggregator.GetEvent<ShowProgress>().Publish(new BlockingProgressInfo(TranslatorExtension.Translate("Applying Crop...")));
        }

        public void RaiseHideCropProgress()
        {
            _eventAggregator.GetEvent<HideProgress>().Publish();
        }

        private void Init()
        {
            // Every handler runs on the UI thread, because the delegates they call update bound
            // view state.
            _eventAggregator.GetEvent<CropAngleIsChangingEvent>().Subscribe(OnCropAngleIsChangingEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<CropAngleChangingEvent>().Subscribe(OnCropAngleChangingEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<CropModeChangingEvent>().Subscribe(OnCropModeChangingEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<CropWidthChangingEvent>().Subscribe(OnCropWidthChangingEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<CropHeightChangingEvent>().Subscribe(OnCropHeightChangingEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<CropIsGoldenRatioChangingEvent>().Subscribe(OnCropIsGoldenRatioChangingEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<CropResetEvent>().Subscribe(OnCropResetEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<CropAngleManipulationEvent>().Subscribe(OnCropAngleManipulationEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<CropRotateEvent>().Subscribe(() => RotateCrop?.Invoke(), ThreadOption.UIThread);
            _eventAggregator.GetEvent<CropControlLoadedEvent>().Subscribe(isLoaded => CropControlLoaded?.Invoke(isLoaded), ThreadOption.UIThread);
            _eventAggregator.GetEvent<CropModifiedEvent>().Subscribe(OnCropModifiedEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FlipRotateChanged>().Subscribe(info => _flipRotateInfo = info);
        }

        private void OnCropModifiedEvent(bool isModified)
        {
            if (IsModified != isModified)
            {
                IsModified = isModified;
                ModifiedChanged?.Invoke(isModified);
            }
        }

        void OnCropAngleManipulationEvent(bool isActive)
        {
            CropAngleManipulationChanged?.Invoke(isActive);
        }

        private void FlipRotateChangedEvent(FlipRotateInfo flipRotateInfo)
        {
            FlipRotateChanged?.Invoke(flipRotateInfo);
        }

        /// <summary>
        /// Does nothing when the current crop equals the initial one. Otherwise it maps the crop
        /// through the image's flip and rotation, clears the Mipl cache, crops, and then refreshes
        /// preset previews.
        /// </summary>
        public async Task CropImage()
        {
            var document = GetImageDocument();
            var cropAdjustment = GetActualCropAdjustment?.Invoke();
            var initCropAdjustment = GetInitialCropAdjustment?.Invoke();

            // Equals copes with either side being null, so two missing adjustments also count as
            // no change.
            if (!Equals(cropAdjustment, initCropAdjustment))
            {
                // Without a document the crop is set on the composer's image, keeping its flips
                // and ratio.
                if (document == null)
                {
                    var composer = ImageComposerStorage?.CurrentImageComposer;
                    var current = composer?.GetFinalCropDescription();
                    if (composer != null && cropAdjustment != null)
                    {
                        SetImageCrop(composer, new ImageCropAdjustment
                        {
                            CropSize = cropAdjustment.CropSize, CropCenter = cropAdjustment.CropCenter,
                            CropLocation = cropAdjustment.CropLocation, CropAngle = cropAdjustment.CropAngle,
                            CropRatio = current?.CropRatio ?? default, FlipH = current?.FlipH == true, FlipV = current?.FlipV == true,
                        });
                    }

                    return;
                }

                // No flip/rotate info counts as NONE, so the crop is used as given.
                var orientation = document.ImageStorage.FlipRotateInfo?.GetImageOrientation() ?? ImageOrientationEnum.None;

                if (orientation != ImageOrientationEnum.None && cropAdjustment != null)
                {
                    // The crop is laid out on the oriented image, but CropImage works in stored
                    // image coordinates. Size and center are mapped back before use.
                    cropAdjustment.CropSize = MiplFlipRotateHelper.GetFlipRotateSize(cropAdjustment.CropSize, orientation);
                    cropAdjustment.CropCenter = MiplFlipRotateHelper.GetFlipRotatePoint(cropAdjustment.CropCenter, document.ImageStorage.ImageInfo.ImageSize, orientation);
                    // The top-left corner is worked out again from the mapped center. For example,
                    // center (500, 300) with size 200x100 gives location (400, 250).
                    cropAdjustment.CropLocation = new Point(cropAdjustment.CropCenter.X - cropAdjustment.CropSize.Width / 2, cropAdjustment.CropCenter.Y - cropAdjustment.CropSize.Height / 2);
                }

                // The cache is cleared before cropping, so nothing built from the uncropped image
                // is used afterwards.
                _layersManager.ClearMiplCache(document);

                await document.CropService.CropImage(document, cropAdjustment, document.CancellationToken);

                _uiController.UpdatePresetsPreview();
            }
        }

        private void CropReset()
        {
            RaiseResetCrop();
        }

        private void OnCropModeChangingEvent(CropMode cropMode)
        {
            CropModeChanging?.Invoke(cropMode);
        }

        private void OnCropWidthChangingEvent(int width)
        {
            CropWidthChanging?.Invoke(width);
        }

        private void OnCropHeightChangingEvent(int height)
        {
            CropHeightChanging?.Invoke(height);
        }

        private void OnCropAngleChangingEvent(double angle)
        {
            CropAngleChanging?.Invoke(angle);
        }

        private void OnCropAngleIsChangingEvent(bool isChanging)
        {
            RaiseCropAngleIsChanging(isChanging);
        }

        private void RaiseCropAngleIsChanging(bool isChanging)
        {
            CropAngleIsChanging?.Invoke(isChanging);
        }

        private void OnCropIsGoldenRatioChangingEvent(bool isGoldenRatio)
        {
            RaiseCropIsGoldenRatioChanging(isGoldenRatio);
        }

        private void RaiseCropIsGoldenRatioChanging(bool isGoldenRatio)
        {
            CropIsGoldenRatioChanging?.Invoke(isGoldenRatio);
        }

        private void RaiseResetCrop()
        {
            ResetCrop?.Invoke();
        }

        /// <summary>
        /// The event's bool payload is not used; any reset event resets the crop.
        /// </summary>
        private void OnCropResetEvent(bool obj)
        {
            CropReset();
        }

        internal void NavigateFrom()
        {
            if (_flipRotateSubscription != null)
            {
                _eventAggregator.GetEvent<FlipRotateChanged>().Unsubscribe(_flipRotateSubscription);
            }

            // Null-conditional because NavigateFrom may run when NavigateTo never set a document.
            _document?.LayersService?.RestoreColdHotPixels(_document);
            CropControlLoadedChanged(false);
        }
    }
}
