using Common.Core;
using Common.Core.DataModels;
using Common.Core.Interfaces;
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


namespace Common.Crop.Models
{
    /// <summary>
    /// Links the crop views to the event aggregator: "Changing" events come in and are passed to
    /// the delegate fields, and "Changed" methods publish the result back out.
    /// </summary>
    public class CropImageModel
    {
        private readonly IUIController _uiController;
        private readonly ILayersManager _layersManager;
        protected readonly IEventAggregator _eventAggregator;

        private IImageDocument _document;
        private SubscriptionToken _flipRotateSubscription;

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
        /// The current image's composer; the container sets it on the crop panels' model.
        /// </summary>
        [Dependency]
        public IImageComposerStorage ImageComposerStorage { get; set; }

        public bool IsImageTutorial => ImageComposerStorage?.CurrentImageComposer?.IsImageTutorial ?? false;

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

            _document.LayersService.BackupDisableColdHotPixels(document);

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
        }

        public void CropWidthChanged(int width)
        {
            _eventAggregator.GetEvent<CropWidthChangedEvent>().Publish(width);
        }

        public void CropHeightChanged(int height)
        {
            _eventAggregator.GetEvent<CropHeightChangedEvent>().Publish(height);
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
        }

        void OnCropAngleManipulationEvent(bool isActive)
        {
            CropAngleManipulationChanged?.Invoke(isActive);
        }

        private void FlipRotateChangedEvent(FlipRotateInfo obj)
        {
            FlipRotateChanged?.Invoke(obj);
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
