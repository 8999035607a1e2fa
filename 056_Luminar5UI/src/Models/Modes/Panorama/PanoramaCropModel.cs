/*
 * Connects a panorama crop control to the application's event aggregator and render manager. The
 * control answers the Func events (current crop, initial crop, pixel-to-unit ratio). This model
 * publishes angle, size and location changes to the aggregator, and the constructor subscribes to
 * those same events so that each one recomputes IsModified. Publishing only starts once
 * SetIsCropControlLoaded(true) has been called. A pending quarter-turn rotation is kept in
 * _rotateAngle, and CropImage folds it into the crop before writing the crop to image storage.
 * NavigateTo and NavigateFrom are meant to be paired: the first disables zoom and compare and
 * subscribes to flip-rotate events, and the second reverses both.
 */
using System;
using MiplWrapper;
using Common.Core;
using Common.Infrastructure;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.CropEvents;
using Common.Infrastructure.Events.FlipRotateEvents;
using Common.Infrastructure.Events.TopToolbarEnabledEvents;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Models.FlipRotate;
using Common.ImageProcessing.Primitives;
using Common.Localizer.Helpers;
using Common.Web.Helpers;
using Prism.Events;
using Unity;
using Common.Core.Interfaces;
using Luminar.DAM.Core.Interfaces;
using Common.Crop.Converters;
using ICropAdjustment = Common.ImageProcessing.Primitives.ICropAdjustment;

namespace Luminar5.UI.Models.Modes.Panorama
{
    public class PanoramaCropModel : IPanoramaCropModel
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IPanoramaComposerStorage _imageComposerStorage;
        /// <summary>
        /// Tokens stay null until NavigateTo runs, which is why NavigateFrom checks them before
        /// unsubscribing.
        /// </summary>
        private SubscriptionToken _flipRotateSubscription;
        private SubscriptionToken _flipRotateResetedSubscription;

        public event Action<CropMode> CropModeChanging;
        public event Action<CropAdjustment> CropChanged;
        public event Action<double> CropAngleChanging;
        public event Action<bool> CropAngleIsChanging;
        public event Action<bool> CropIsGoldenRatioChanging;
        public event Action ResetCrop;
        public event Action RotateCrop;
        /// <summary>
        /// These Func events are queries answered by the crop control; with several handlers
        /// attached, a Func multicast returns the last handler's value.
        /// </summary>
        public event Func<CropAdjustment> GetActualCropAdjustment;
        public event Func<double> GetActualPixelToUnitRatio;
        public event Func<CropAdjustment> GetInitialCropAdjustment;
        public event Action<FlipRotateInfo> FlipRotateChanged;
        public event Action FlipRotateReseted;
        public event Action<bool> ModifiedChanged;
        public event Action<bool> CropControlLoaded;
        public event Action UpdateIsCropChanged;
        private readonly IPanoramaRenderManager _renderManager;

        /// <summary>
        /// Gates the publishing of change events and chooses which crop source IsCropChanged reads.
        /// </summary>
        private bool _isCropControlLoaded;
        /// <summary>
        /// Canvas rotation in degrees, added up by SetRotateAngle modulo 360 and set back to 0 by
        /// apply, reset and ResetAngle.
        /// </summary>
        private int _rotateAngle = 0;

        public bool IsModified { get; private set; }

        [InjectionConstructor]
        public PanoramaCropModel(IEventAggregator eventAggregator,
            IPanoramaComposerStorage imageComposerStorage,
            IPanoramaRenderManager renderManager)
        {
            _eventAggregator = eventAggregator;
            _imageComposerStorage = imageComposerStorage;
            _renderManager = renderManager;
            Init();
        }

        /// <summary>
        /// Zoom, split compare and quick compare are switched off while cropping; NavigateFrom
        /// switches them back on.
        /// </summary>
        public void NavigateTo()
        {
            _eventAggregator.GetEvent<ZoomEnabled>().Publish(false);
            _eventAggregator.GetEvent<SplitCompareEnabled>().Publish(false);
            _eventAggregator.GetEvent<QuickCompareEnabled>().Publish(false);
            _flipRotateSubscription = _eventAggregator.GetEvent<FlipRotateChanged>()
                .Subscribe(OnFlipRotateChanged);
            _flipRotateResetedSubscription = _eventAggregator.GetEvent<FlipRotateReseted>().Subscribe(OnFlipRotateReseted);
        }

        public void CropModeChanged(CropMode cropMode)
        {
            _eventAggregator.GetEvent<CropModeChangedEvent>().Publish(cropMode);
        }

        public void CropAngleChanged(double angle)
        {
            // Publishing triggers OnModified through the subscription made in Init, so values set
            // before the control is loaded never mark the crop as modified.
            if (_isCropControlLoaded)
            {
                _eventAggregator.GetEvent<CropAngleChangedEvent>().Publish(angle);
            }
        }

        public void CropWidthChanged(int width)
        {
            if (_isCropControlLoaded)
            {
                // A width equal to the current image width is not published; for a 4000-wide
                // image, 4000 is dropped and 3999 is sent.
                if (width != _renderManager.ImageStorage.ImageInfo.CurrentImageSize.Width)
                {
                    _eventAggregator.GetEvent<CropWidthChangedEvent>().Publish(width);
                }
            }
        }

        public void CropLocationChanged(IntPoint oldValue, IntPoint newValue)
        {
            // Moves under 2 px on both axes are ignored: (10,10) to (11,9) is dropped, while
            // (10,10) to (12,10) is published.
            if (_isCropControlLoaded && !PointsAreClose(oldValue, newValue))
            {
                _eventAggregator.GetEvent<CropLocationChangedEvent>().Publish();
            }
        }

        public void CropHeightChanged(int height)
        {
            if (_isCropControlLoaded)
            {
                if (height != _renderManager.ImageStorage.ImageInfo.CurrentImageSize.Height)
                {
                    _eventAggregator.GetEvent<CropHeightChangedEvent>().Publish(height);
                }
            }
        }

        public void CropIsGoldenRatioChanged(bool isGoldenRatio)
        {
            _eventAggregator.GetEvent<CropIsGoldenRatioChangedEvent>().Publish(isGoldenRatio);
        }

        /// <summary>
        /// Tells subscribers to clear the golden-ratio and angle-changing states.
        /// </summary>
        public void InitDefaultSettings()
        {
            RaiseCropIsGoldenRatioChanging(false);
            RaiseCropAngleIsChanging(false);
        }

        public void RaiseShowCropProgress()
        {
            _eventAggregator.GetEvent<ShowProgress>().Publish(new BlockingProgressInfo("Applying Crop ᴬᴵ...".Translate()));
        }

        public void RaiseHideCropProgress()
        {
            _eventAggregator.GetEvent<HideProgress>().Publish();
        }

        public void SendAnalyticsApply(CropModeEnum cropMode)
        {
            Analytics.Send(AnalyticsEventsEnum.CropApplyButton, cropMode.GetCropModeName(false));
        }

        public void SendAnalyticsCancel()
        {
            Analytics.Send(AnalyticsEventsEnum.CropCancelButton, null);
        }

        public void SendAnalyticsEvent(AnalyticsEventsEnum analyticsEvent)
        {
            Analytics.Send(analyticsEvent, null);
        }

        public void SendAnalyticsCropMode(CropModeEnum cropMode)
        {
            Analytics.Send(AnalyticsEventsEnum.CropMode, cropMode.GetCropModeName(false));
        }

        /// <summary>
        /// Routes all four change events back into OnModified; these subscriptions live for the
        /// whole model and are not removed by NavigateFrom.
        /// </summary>
        private void Init()
        {
            _eventAggregator.GetEvent<CropAngleChangedEvent>().Subscribe(_ => { OnModified(); });
            _eventAggregator.GetEvent<CropWidthChangedEvent>().Subscribe(_ => { OnModified(); });
            _eventAggregator.GetEvent<CropHeightChangedEvent>().Subscribe(_ => { OnModified(); });
            // The location event has no payload, so OnModified is subscribed directly.
            _eventAggregator.GetEvent<CropLocationChangedEvent>().Subscribe(OnModified);
        }

        private void OnModified()
        {
            IsModified = IsCropRecentlyChanged();
            // The notification passes the recomputed IsModified value.
            ModifiedChanged?.Invoke(IsModified);
        }

        private void OnCropApplied()
        {
            IsModified = false;
            ModifiedChanged?.Invoke(false);
        }

        /// <summary>
        /// Updates IsModified but, unlike OnModified, raises no ModifiedChanged.
        /// </summary>
        private void OnFlipRotateChanged(FlipRotateInfo flipRotateInfo)
        {
            IsModified = IsCropRecentlyChanged();
            FlipRotateChanged?.Invoke(flipRotateInfo);
        }

        private void OnFlipRotateReseted()
        {
            FlipRotateReseted?.Invoke();
        }

        /// <summary>
        /// True when the control reports no current crop, when the crop differs from the initial
        /// one, or when a rotation is pending; for example, an unchanged crop with a 90° turn can
        /// still be applied.
        /// </summary>
        public bool CanCrop()
        {
            var currentCropAdjustment = GetActualCropAdjustment?.Invoke();
            var initialCropAdjustment = GetInitialCropAdjustment?.Invoke();
            return currentCropAdjustment == null || !currentCropAdjustment.Equals(initialCropAdjustment) ||
                   _rotateAngle != 0;
        }

        public void CropImage(CropAdjustment cropAdjustment)
        {
            // Must run before _rotateAngle is zeroed below, because RotateCropAdjustment reads the
            // pending rotation.
            cropAdjustment = RotateCropAdjustment(cropAdjustment);
            // Field values are copied into the Core data model type that the image storage holds.
            _renderManager.ImageStorage.CropAdjustment = new Common.Core.DataModels.CropAdjustment
            {
                CropSize = cropAdjustment.CropSize, CropCenter = cropAdjustment.CropCenter,
                CropLocation = cropAdjustment.CropLocation, CropAngle = cropAdjustment.CropAngle
            };
            _renderManager.SetRenderGLView(false);
            _renderManager.ImageStorage.UpdateImageSize(null);
            _rotateAngle = 0;
            OnCropApplied();
        }

        public void Reset()
        {
            // RaiseResetCrop zeroes _rotateAngle first, so the recomputed IsModified depends only
            // on the crop comparison; the notification still sends false whatever that result is.
            RaiseResetCrop();
            IsModified = IsCropRecentlyChanged();
            ModifiedChanged?.Invoke(false);
        }

        public void RaiseRotateCrop()
        {
            RotateCrop?.Invoke();
            SendAnalyticsEvent(AnalyticsEventsEnum.CropRotateCanvasButton);
        }

        public void RaiseCropModeChangingEvent(CropMode cropMode)
        {
            CropModeChanging?.Invoke(cropMode);
            SendAnalyticsCropMode(cropMode.Mode);
        }

        public double GetFlipRotateAngle(double angle, ImageOrientationEnum orientation)
        {
            // Only the listed orientations negate the angle (5 becomes -5 under FlipHorizontal);
            // every other orientation returns it unchanged.
            switch (orientation)
            {
                case ImageOrientationEnum.FlipHorizontal:
                case ImageOrientationEnum.Transpose:
                case ImageOrientationEnum.Transverse:
                case ImageOrientationEnum.FlipTransverseRotate90:
                    return -angle;
                default:
                    return angle;
            }
        }

        public ImageOrientationEnum GetImageOrientation()
        {
            return GetOrientationByAngle(_rotateAngle);
        }

        public ImageOrientationEnum GetOrientationByAngle(int angle)
        {
            var orientation = ImageOrientationEnum.Regular;
            // Only exact 90, 180 and 270 match; 0, negative values and anything else give Regular.
            switch (angle)
            {
                case 90:
                    orientation = ImageOrientationEnum.Rotate90;
                    break;
                case 180:
                    orientation = ImageOrientationEnum.Rotate180;
                    break;
                case 270:
                    orientation = ImageOrientationEnum.Rotate270;
                    break;
            }
            return orientation;
        }

        public bool IsOrientationChanged()
        {
            // True for quarter turns, where width and height are swapped.
            return _rotateAngle == 90 || _rotateAngle == 270;
        }

        public void ResetAngle()
        {
            _rotateAngle = 0;
            UpdateIsCropChanged?.Invoke();
        }

        private void OnCropAngleChangingEvent(double angle)
        {
            CropAngleChanging?.Invoke(angle);
        }

        private void RaiseCropAngleIsChanging(bool isChanging)
        {
            CropAngleIsChanging?.Invoke(isChanging);
        }

        private void RaiseCropIsGoldenRatioChanging(bool isGoldenRatio)
        {
            CropIsGoldenRatioChanging?.Invoke(isGoldenRatio);
        }

        /// <summary>
        /// Tells the control to reset both crop and flip-rotate, clears the pending rotation and
        /// records the reset.
        /// </summary>
        private void RaiseResetCrop()
        {
            ResetCrop?.Invoke();
            FlipRotateReseted?.Invoke();
            _rotateAngle = 0;
            SendAnalyticsEvent(AnalyticsEventsEnum.CropResetButton);
        }

        public void NavigateFrom()
        {
            IsModified = false;
            _eventAggregator.GetEvent<SplitCompareEnabled>().Publish(true);
            _eventAggregator.GetEvent<ZoomEnabled>().Publish(true);
            _eventAggregator.GetEvent<QuickCompareEnabled>().Publish(true);

            if (_flipRotateSubscription != null)
            {
                _eventAggregator.GetEvent<FlipRotateChanged>().Unsubscribe(_flipRotateSubscription);
            }

            if (_flipRotateResetedSubscription != null)
            {
                _eventAggregator.GetEvent<FlipRotateReseted>().Unsubscribe(_flipRotateResetedSubscription);
            }
        }

        public void GetAutoCropRect()
        {
            var currentCropAdjustment = GetActualCropAdjustment?.Invoke();
        }

        /// <summary>
        /// A non-empty rect becomes a new crop that keeps the current angle, so the control must
        /// report a current crop. The center uses integer division: X=100, W=301 gives center X
        /// 250.
        /// </summary>
        private void OnAutoCropRectChanged(IntRect cropRect)
        {
            var currentCropAdjustment = GetActualCropAdjustment?.Invoke();
            if (cropRect.IsEmpty)
            {
                return;
            }

            var newCropCenterBasedOnCropArea = new IntPoint(cropRect.X + cropRect.Width / 2,
                cropRect.Y + cropRect.Height / 2);

            var newCropAdjustment = new CropAdjustment()
            {
                CropSize = new IntSize(cropRect.Width, cropRect.Height),
                CropAngle = currentCropAdjustment.CropAngle,
                CropLocation = new IntPoint(cropRect.X, cropRect.Y),
                CropCenter = newCropCenterBasedOnCropArea
            };
            CropChanged?.Invoke(newCropAdjustment);
        }

        public void GetAutoHorizonAngle()
        {
        }

        /// <summary>
        /// Passes the float angle on to CropAngleChanging subscribers as a double.
        /// </summary>
        private void OnAngleChanged(float angle)
        {
            OnCropAngleChangingEvent(angle);
        }

        public bool IsCropChanged()
        {
            var isCropChanged = false;

            // With the control loaded, its live crop is used; otherwise the composer's stored crop
            // description is used.
            ICropAdjustment cropAdjustment = _isCropControlLoaded
                ? GetActualCropAdjustment?.Invoke()
                : _imageComposerStorage.CurrentImageComposer?.GetCurrentCropDescription();

            var canvasSize = _imageComposerStorage.CurrentImageComposer?.GetCanvasSize();

            // A missing canvas size, a missing crop or a default crop all yield false, even when a
            // rotation is pending.
            if (canvasSize != null && cropAdjustment != null && !cropAdjustment.IsDefault())
            {
                isCropChanged = cropAdjustment.IsCropAdjustmentChanged(canvasSize.Value) || _rotateAngle != 0;
            }

            return isCropChanged;
        }

        private bool IsCropRecentlyChanged()
        {
            // Without a loaded control this is always false; if no initial crop is reported, only
            // a pending rotation counts.
            if (_isCropControlLoaded)
            {
                var initialCropAdjustment = GetInitialCropAdjustment?.Invoke();
                var actualCropAdjustment = GetActualCropAdjustment?.Invoke();
                return (initialCropAdjustment != null && !initialCropAdjustment.Equals(actualCropAdjustment)) ||
                       _rotateAngle != 0;
            }

            return false;
        }

        public void SetRotateAngle(int angle)
        {
            // C# % keeps the dividend's sign: 270 + 90 gives 0, while 0 + -90 gives -90, which
            // GetOrientationByAngle maps to Regular.
            _rotateAngle = (_rotateAngle + angle) % 360;
        }

        /// <summary>
        /// Recomputes IsModified silently and asks the control to refresh its crop-changed state.
        /// </summary>
        public void UpdateCropChanged()
        {
            IsModified = IsCropRecentlyChanged();
            UpdateIsCropChanged?.Invoke();
        }

        public int GetRotateAngle()
        {
            return _rotateAngle;
        }

        /// <summary>
        /// With a pending rotation, maps the crop center through the orientation against the canvas
        /// size and rebuilds the top-left from center minus half the size. It then adds the
        /// rotation to the angle: center (600,400), size 200x100 gives location (500,350), and
        /// angle 3 becomes 93.
        /// </summary>
        private CropAdjustment DefaultRotateCropAdjustment(CropAdjustment cropAdjustment)
        {
            var newCropAdjustment = cropAdjustment;
            if (_rotateAngle != 0)
            {
                ImageOrientationEnum orientation = GetImageOrientation();
                newCropAdjustment.CropCenter = MiplFlipRotateHelper.GetFlipRotatePoint(newCropAdjustment.CropCenter, _imageComposerStorage.CurrentImageComposer.GetCanvasSize(), orientation);
                newCropAdjustment.CropLocation = new IntPoint(newCropAdjustment.CropCenter.X - newCropAdjustment.CropSize.Width / 2,
                    newCropAdjustment.CropCenter.Y - newCropAdjustment.CropSize.Height / 2);
                newCropAdjustment.CropAngle += _rotateAngle;
            }
            return newCropAdjustment;
        }

        /// <summary>
        /// Snaps the crop to the whole image of the given size, centered and mapped through the
        /// orientation, and replaces the fine angle with the rotation alone.
        /// </summary>
        private CropAdjustment ExtremeAngleRotateCropAdjustment(CropAdjustment cropAdjustment, IntSize newImageSize)
        {
            var newCropAdjustment = cropAdjustment;
            ImageOrientationEnum orientation = GetImageOrientation();
            newCropAdjustment.CropSize = new IntSize(newImageSize.Width, newImageSize.Height);
            var newImageCenter = new IntPoint(newImageSize.Width / 2, newImageSize.Height / 2);
            newCropAdjustment.CropCenter = MiplFlipRotateHelper.GetFlipRotatePoint(newImageCenter, _imageComposerStorage.CurrentImageComposer.GetCanvasSize(), orientation);
            newCropAdjustment.CropLocation = new IntPoint(newCropAdjustment.CropCenter.X - newCropAdjustment.CropSize.Width / 2,
                newCropAdjustment.CropCenter.Y - newCropAdjustment.CropSize.Height / 2);
            newCropAdjustment.CropAngle = _rotateAngle;
            return newCropAdjustment;
        }

        private CropAdjustment RotateCropAdjustment(CropAdjustment cropAdjustment)
        {
            var newCropAdjustment = cropAdjustment;
            // The snap tolerance is twice the control's pixel-to-unit ratio.
            var convertedZoom = GetActualPixelToUnitRatio() * 2;
            var canvasSize = _imageComposerStorage.CurrentImageComposer.GetCanvasSize();
            switch (_rotateAngle)
            {
                case 90:
                case 270:
                    // At quarter turns the crop's height is checked against the canvas width and
                    // its width against the canvas height. For a 4000x3000 canvas, tolerance 3 and
                    // crop 2999x3998, the gaps are 2 and 1, so the crop snaps to a full 3000x4000.
                    newCropAdjustment = (canvasSize.Width - newCropAdjustment.CropSize.Height < convertedZoom && canvasSize.Height - newCropAdjustment.CropSize.Width < convertedZoom)
                        ? ExtremeAngleRotateCropAdjustment(cropAdjustment, new IntSize(canvasSize.Height, canvasSize.Width))
                        : DefaultRotateCropAdjustment(cropAdjustment);
                    break;
                case 0:
                case 180:
                    // At 0° or 180°, a crop within tolerance of the canvas on both axes snaps to
                    // the full canvas; at 0° this also sets the angle to 0.
                    newCropAdjustment = (canvasSize.Width - newCropAdjustment.CropSize.Width < convertedZoom && canvasSize.Height - newCropAdjustment.CropSize.Height < convertedZoom)
                        ? ExtremeAngleRotateCropAdjustment(cropAdjustment, canvasSize)
                        : DefaultRotateCropAdjustment(cropAdjustment);
                    break;
            }
            return newCropAdjustment;
        }

        /// <summary>
        /// Until this is called with true, change publishing is suppressed and
        /// IsCropRecentlyChanged returns false.
        /// </summary>
        public void SetIsCropControlLoaded(bool isLoaded)
        {
            _isCropControlLoaded = isLoaded;
            CropControlLoaded?.Invoke(isLoaded);
        }

        private static bool PointsAreClose(IntPoint oldValue, IntPoint newValue)
        {
            // The comparison is strict, so a 2 px difference on either axis counts as a real move.
            return Math.Abs(oldValue.X - newValue.X) < 2 &&
                   Math.Abs(oldValue.Y - newValue.Y) < 2;
        }

    }
}
