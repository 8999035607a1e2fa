/*
 * Runs the crop-and-rotate step of the panorama flow. Navigating to it as a new page subscribes to
 * the current composer's CropEntered event and requests a crop preview. OnCropInit then receives
 * the preview bitmap and an auto-crop rectangle, restores any stored crop, rotation and flip onto
 * the ICrop control, and applies the auto crop. After that, the model raises events for ratio,
 * angle, flip, rotate and reset changes; each handler updates CropInstance and records an
 * undo/redo pair in the CropHistoryManager. The unrotated bitmap, the rotated size and the flip
 * toggles are shared by all these handlers. GoNext scales the crop into preview coordinates and
 * navigates to the final preview.
 */
using Common.Core.Managers;
using Common.Core.Models.History;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Enums.FlipRotate;
using Common.Infrastructure.Extensions.Collections;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Managers;
using Common.Infrastructure.Messages;
using Common.Infrastructure.Models.ApplicationEvents;
using Common.Infrastructure.Models.EditorHistory;
using Common.Infrastructure.Models.FlipRotate;
using Common.Web.Helpers;
using Cropping;
using Cropping.Enums;
using Cropping.Interfaces;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Interfaces;
using Luminar.UI;
using Luminar.UI.Enums;
using Luminar.UI.Helpers;
using Luminar.UI.Infrastructure.Utils;
using Luminar.UI.Interfaces;
using Luminar.UI.Models;
using Luminar.UI.Models.Launch;
using Luminar.UI.ToolBehaviors;
using Luminar.UI.Utils;
using Luminar5.UI.Models;
using Luminar5.UI.Models.Modes.Panorama;
using MiplWrapper;
using Prism.Commands;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using FlipRotateHelper = Common.Core.Models.FlipRotateHelper;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Panorama
{
    internal class PanoramaCropViewModel : PanoramaNavigationViewModel
    {
        #region Fields

        /// <summary>
        /// Used only at the end of OnCropInit, to close the "Crop &amp; Rotate Launch" performance
        /// entry.
        /// </summary>
        private readonly IPerformanceLogger _logger;

        /// <summary>
        /// Its CurrentImageComposer supplies the CropEntered event, the crop preview, the stored
        /// crop description and the panorama id sent with analytics.
        /// </summary>
        private readonly IPanoramaComposerStorage _imageComposerStorage;
        private readonly IDispatcher _dispatcher;

        /// <summary>
        /// The constructor subscribes to the model's events, and several property setters push
        /// edits back to it, so the two sides notify each other in both directions.
        /// </summary>
        private readonly IPanoramaCropModel _model;
        /// <summary>
        /// Operation history that receives the model-level crop and uncrop pair built by ApplyCrop,
        /// separate from the control-level history below.
        /// </summary>
        private readonly IImageOperationManager _historyService;
        /// <summary>
        /// Undo/redo stack for edits on the crop control; it is handed to the control in
        /// InitDefaultSettings and emptied in CleanData.
        /// </summary>
        private readonly CropHistoryManager _cropHistoryManager;

        private const string _instrumentName = "Crop & Rotate";

        /// <summary>
        /// Snapshot taken at the end of OnCropInit, before the auto crop is applied, and returned
        /// lazily to the model through GetInitialCropAdjustment; it is null until then.
        /// </summary>
        private CropAdjustment _initialCropAdjustment;

        #region UI variables

        /// <summary>
        /// Set only when no stored crop is restored; the restore branch puts the bitmap on the
        /// control instead.
        /// </summary>
        private BitmapSource _image;

        private int _cropHeightInPixel;
        private int _cropWidthInPixel;
        private double _cropAngle;
        private double _imageAngle;
        /// <summary>
        /// Not computed here; it is returned to the model on request through
        /// GetActualPixelToUnitRatio.
        /// </summary>
        private double _pixelToUnitRatio;
        /// <summary>
        /// Mirrors the model's "angle is changing" flag and is forwarded to the control as its
        /// rotating state.
        /// </summary>
        private bool _isAngleChanging;
        private bool _isDragRotating;
        private bool _isGoldenRatio;
        private bool _isImageVisible;
        /// <summary>
        /// Calls on it mostly use the null-conditional operator, so until the control is assigned
        /// those updates are dropped rather than queued.
        /// </summary>
        private ICrop _cropInstance;
        #endregion UI variables

        #region Model variables
        /// <summary>
        /// Center of the crop in full-image coordinates; these are the coordinates of the preview's
        /// render rectangle, as returned by GetImageSize.
        /// </summary>
        private IntPoint _cropCenterInPixel;
        private IntPoint _cropLocationInPixel;
        private CropRatioEnum _cropRatio;
        private double _customRatioWidth;
        private double _customRatioHeight;
        private PointPositionEnum _currentPosition;
        private Point _currentMousePosition;
        private double _sizeViewerWidth;
        private double _sizeViewerHeight;
        /// <summary>
        /// Crop rebuilt from the composer's stored description in OnCropInit; it stays null when
        /// the stored crop matched the full image, and ApplyCrop then falls back to a default
        /// adjustment.
        /// </summary>
        private CropAdjustment _initialCrop;
        /// <summary>
        /// Size of the preview image; it is the denominator when converting between render-rect and
        /// preview coordinates.
        /// </summary>
        private IntSize _cropPreviewSize;
        /// <summary>
        /// Render rectangle of the preview; its size is what GetImageSize reports as the image
        /// size.
        /// </summary>
        private IntRect _cropPreviewRect;
        /// <summary>
        /// Auto-crop rectangle in preview coordinates; while it equals IntRect.Empty, auto crop
        /// does nothing.
        /// </summary>
        private IntRect _autoCropRect;
        #endregion Model variables

        /// <summary>
        /// Size of the image after the 90-degree rotations applied so far; (0,0) means no rotation
        /// yet, and RotateCropImage then falls back to GetImageSize.
        /// </summary>
        private IntSize _updatedSize;
        /// <summary>
        /// Preview bitmap with no flip or rotation applied; flips and rotations are always rebuilt
        /// from it, so they never compound on an already transformed bitmap.
        /// </summary>
        private BitmapSource _imageWithoutCrop;
        /// <summary>
        /// Flip toggles accumulated since the last reset; they are copied into every CropAdjustment
        /// and decide the sign handling in GetFlippedAngle.
        /// </summary>
        private bool _flipH;
        private bool _flipV;
        private readonly CropHelper _cropHelper;

        #endregion Fields

        #region Properties

        public ICrop CropInstance
        {
            get => _cropInstance;
            set => SetProperty(ref _cropInstance, value);
        }

        /// <summary>
        /// The callback passes the new height straight to the model; the width setter below does
        /// the same for width.
        /// </summary>
        public int CropHeightInPixel
        {
            get => _cropHeightInPixel;
            set => SetProperty(ref _cropHeightInPixel, value, () => _model.CropHeightChanged(value));
        }

        public int CropWidthInPixel
        {
            get => _cropWidthInPixel;
            set => SetProperty(ref _cropWidthInPixel, value, () => _model.CropWidthChanged(value));
        }

        public double CropAngle
        {
            get => _cropAngle;
            set => SetProperty(ref _cropAngle, value);
        }

        public double ImageAngle
        {
            get => _imageAngle;
            // The angle typed in the UI goes to the model, while CropAngle above is only stored
            // and has no model callback.
            set => SetProperty(ref _imageAngle, value, () => _model.CropAngleChanged(value));
        }

        public double PixelToUnitRatio
        {
            get => _pixelToUnitRatio;
            set => SetProperty(ref _pixelToUnitRatio, value);
        }

        public bool IsDragRotating
        {
            get => _isDragRotating;
            set => SetProperty(ref _isDragRotating, value);
        }

        public bool IsGoldenRatio
        {
            get => _isGoldenRatio;
            set => SetProperty(ref _isGoldenRatio, value, () => _model.CropIsGoldenRatioChanged(value));
        }

        public IntPoint CropCenterInPixel
        {
            get => _cropCenterInPixel;
            set => SetProperty(ref _cropCenterInPixel, value);
        }

        public IntPoint CropLocationInPixel
        {
            get => _cropLocationInPixel;
            // The model receives the center already stored in the field, so it matches the new
            // location only if CropCenterInPixel was assigned first.
            set => SetProperty(ref _cropLocationInPixel, value, () => _model.CropLocationChanged(_cropCenterInPixel, value));
        }

        public BitmapSource Image
        {
            get => _image;
            private set => SetProperty(ref _image, value);
        }

        public CropRatioEnum CropRatio
        {
            get => _cropRatio;
            // Converts the UI ratio to a CropModeEnum and sends it together with the current
            // custom width and height; those two setters do not notify the model, so they must be
            // assigned before CropRatio.
            set => SetProperty(ref _cropRatio, value, () =>
            {
                var cropMode = new CropMode(GetCropMode(CropRatio), CustomRatioWidth, CustomRatioHeight);
                _model.CropModeChanged(cropMode);
            });
        }

        public double CustomRatioWidth
        {
            get => _customRatioWidth;
            set => SetProperty(ref _customRatioWidth, value);
        }

        public bool IsImageVisible
        {
            get => _isImageVisible;
            set => SetProperty(ref _isImageVisible, value);
        }

        public double CustomRatioHeight
        {
            get => _customRatioHeight;
            set => SetProperty(ref _customRatioHeight, value);
        }

        /// <summary>
        /// Raises SizeViewerVisibility as well, so the size label appears or hides together with
        /// the dragged handle position.
        /// </summary>
        public PointPositionEnum CurrentPosition
        {
            get => _currentPosition;
            set => SetProperty(ref _currentPosition, value, () =>
                               RaisePropertyChanged(nameof(SizeViewerVisibility)));
        }

        /// <summary>
        /// Raises SizeViewerPosition as well, because the label position is recomputed from the
        /// mouse position each time it is read.
        /// </summary>
        public Point CurrentMousePosition
        {
            get => _currentMousePosition;
            set => SetProperty(ref _currentMousePosition, value, () =>
                               RaisePropertyChanged(nameof(SizeViewerPosition)));
        }

        public double SizeViewerWidth
        {
            get => _sizeViewerWidth;
            set => SetProperty(ref _sizeViewerWidth, value);
        }

        public double SizeViewerHeight
        {
            get => _sizeViewerHeight;
            set => SetProperty(ref _sizeViewerHeight, value);
        }

        /// <summary>
        /// The label shows while any handle position other than None is active.
        /// </summary>
        public Visibility SizeViewerVisibility =>
            (CurrentPosition != PointPositionEnum.None) ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Recomputed on every read from the current mouse position, the handle position and the
        /// drag-rotating flag.
        /// </summary>
        public Point SizeViewerPosition => GetSizeViewerPosition();

        #endregion Properties

        #region Constructors

        /// <summary>
        /// All model events are wired before Init, and Init only fills backing fields and size
        /// values, so construction does not send edits to the model.
        /// </summary>
        public PanoramaCropViewModel(IPanoramaNavigationService navigationService,
            IPanoramaCropModel model, IPanoramaComposerStorage imageComposerStorage,
            IDispatcher dispatcher, PanoramaModel panoramaModel, IImageOperationManager historyService,
            CropHistoryManager cropHistoryManager) : base(navigationService, imageComposerStorage)
        {
            _imageComposerStorage = imageComposerStorage;
            _dispatcher = dispatcher;
            _logger = LoggersFactory.CreatePerformanceLogger();
            _model = model;
            _model.RotateCrop += RotateCrop;
            _model.CropModeChanging += CropModeChanging;
            _model.CropIsGoldenRatioChanging += CropIsGoldenRatioChanged;
            _model.CropAngleChanging += CropAngleChanging;
            _model.CropAngleIsChanging += CropAngleIsChanging;
            _model.GetActualCropAdjustment += GetActualCropAdjustment;
            _model.GetActualPixelToUnitRatio += GetActualPixelToUnitRatio;
            // The lambda reads the field at call time, so the model receives null until OnCropInit
            // has taken its snapshot.
            _model.GetInitialCropAdjustment += () => _initialCropAdjustment;
            _model.ResetCrop += ResetCrop;
            _model.FlipRotateChanged += FlipRotateChanged;
            _model.FlipRotateReseted += FlipRotateReseted;
            _model.CropChanged += OnCropChanged;
            _model.ModifiedChanged += OnCropModified;
            _cropHelper = new CropHelper();
            _historyService = historyService;
            _cropHistoryManager = cropHistoryManager;
            // Init writes _cropRatio directly, which skips the CropRatio setter and its
            // CropModeChanged call to the model.
            Init();
        }

        #endregion Constructors

        #region Overrides

        /// <summary>
        /// Setup runs only for NavigationMode.New; other modes keep the crop state that is already
        /// loaded.
        /// </summary>
        public override Task OnNavigatedTo(NavigationMode mode, object parameter = null)
        {
            if (mode == NavigationMode.New)
            {
                Title = "Crop View";
                IsImageVisible = false;
                // The image stays hidden and GoNext stays disabled until OnCropInit sets
                // IsImageVisible.
                IsCanReset = false;
                OnDataUpdated();
                InitDefaultSettings();
                // Subscribing before the request makes sure the handler is attached even if the
                // composer raises CropEntered during GetCropPreview; OnCropInit removes it again,
                // so each new navigation attaches it once.
                _imageComposerStorage.CurrentImageComposer.CropEntered += OnCropInit;
                _imageComposerStorage.CurrentImageComposer.GetCropPreview(new IntSize(2000, 2000));
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Marks the control as unloaded and drops the local undo stack before the base class
        /// clears its own data.
        /// </summary>
        public override void CleanData()
        {
            _model.SetIsCropControlLoaded(false);
            _cropHistoryManager.Clear();
            base.CleanData();
        }

        /// <summary>
        /// The crop is sent in preview-size coordinates, together with the preview's render
        /// rectangle and size, so the next view can map it back.
        /// </summary>
        protected override void GoNextCommandExecute()
        {
            var panoramaParameter = new PanoramaAdjustment
            {
                CropAdjustment = GetCropAdjustmentInPreviewSize(),
                Rect = _cropPreviewRect,
                Size = _cropPreviewSize,
            };
            _navigationService.Navigate(PanoramaViews.FinalPreview, panoramaParameter);
            // The null-conditional chain sends a null id instead of throwing when no composer is
            // present.
            Analytics.Send(AnalyticsEventsEnum.UflPSandardPanoParameters, _imageComposerStorage?.CurrentImageComposer?.PanoramaGuid);
        }

        /// <summary>
        /// IsImageVisible becomes true only at the end of OnCropInit, so the command stays disabled
        /// until loading has finished.
        /// </summary>
        protected override bool GoNextCommandCanExecute()
        {
            return IsImageVisible;
        }

        /// <summary>
        /// Reset reapplies the auto-crop rectangle rather than the crop restored from storage.
        /// </summary>
        public override void Reset()
        {
            AutoCropCommandExecute();
        }

        #endregion Overrides

        #region Private Methods

        /// <summary>
        /// Returns the render rectangle's size, not the bitmap size; it is empty until OnCropInit
        /// has stored the rectangle.
        /// </summary>
        private IntSize GetImageSize()
        {
            return _cropPreviewRect.Size;
        }

        /// <summary>
        /// Both branches call OnDataUpdated; only the value of IsCanReset differs.
        /// </summary>
        private void OnCropModified(bool isModified)
        {
            if (isModified)
            {
                IsCanReset = true;
                OnDataUpdated();
            }
            else
            {
                IsCanReset = false;
                OnDataUpdated();
            }
        }

        /// <summary>
        /// The current control state is captured first, before anything changes, so one of the
        /// recorded actions can restore it later.
        /// </summary>
        private void OnCropChanged(CropAdjustment cropAdjustment)
        {
            var imageSize = GetImageSize();
            var imageOrientation = _model.GetImageOrientation();
            var sourcePixelSize = MiplFlipRotateHelper.GetFlipRotateSize(imageSize, imageOrientation);
            var initialCropPixelSize = new IntSize(CropWidthInPixel, CropHeightInPixel);
            var intialAngle = CropAngle;
            var initialCropCenter = CropCenterInPixel;
            var initialCropRatio = GetCropRatioSize();

            // The delegate named UndoAction moves the control to the incoming adjustment,
            // converting its size, center and angle into the current orientation's visual space.
            void UndoAction()
            {
                var cropPixelSize = MiplFlipRotateHelper.GetFlipRotateSize(cropAdjustment.CropSize, imageOrientation);
                var cropCenter = MiplFlipRotateHelper.GetVisualPoint(cropAdjustment.CropCenter, imageSize, imageOrientation);
                var angle = _model.GetFlipRotateAngle(cropAdjustment.CropAngle, imageOrientation);

                // The call goes through the dispatcher because it changes the crop control.
                _dispatcher.Invoke(() =>
                {
                    CropInstance.SetImageData(sourcePixelSize, cropPixelSize, angle, cropCenter, cropAdjustment.CropRatio, false);
                });
            }

            // The delegate named RedoAction returns the control to the values captured when this
            // handler ran.
            void RedoAction()
            {
                _dispatcher.Invoke(() =>
                {
                    CropInstance.SetImageData(sourcePixelSize, initialCropPixelSize, intialAngle, initialCropCenter, initialCropRatio, false);
                });
            }

            // AutoCropCommandExecute applies the auto crop through this handler, so the auto crop
            // ends up as an entry in the local history.
            _cropHistoryManager.RecordAction(UndoAction, RedoAction);
        }

        /// <summary>
        /// GoNext is re-evaluated first; it stays disabled while IsImageVisible is false. The
        /// control is then re-initialized with the shared history manager.
        /// </summary>
        public void InitDefaultSettings()
        {
            GoNextCommand.RaiseCanExecuteChanged();
            _model.InitDefaultSettings();
            // Passes the history manager to the control, so control-level edits and this view
            // model's recorded actions share one undo stack.
            _dispatcher.Invoke(() => CropInstance?.Init(false, _cropHistoryManager));
        }

        private void Init()
        {
            _cropRatio = CropRatioEnum.Custom;
            // These 123 by 27 values are the label size that GetSizeViewerPosition uses to place
            // the label beside a handle.
            SizeViewerWidth = 123;
            SizeViewerHeight = 27;
        }

        /// <summary>
        /// Restores the untransformed bitmap at the render-rect size and clears the rotation size
        /// and both flips; the model's rotate angle is not touched here, so ResetCrop's first
        /// action calls ResetAngle afterwards.
        /// </summary>
        private void FlipRotateReseted()
        {
            BitmapSource sourceImage = _imageWithoutCrop;

            if (sourceImage != null)
            {
                var size = GetImageSize();
                CropInstance?.SetImage(sourceImage, size);
            }

            // An empty size tells RotateCropImage that no rotation is in effect.
            _updatedSize = new IntSize(0, 0);
            _flipH = _flipV = false;
        }

        /// <summary>
        /// An angle of None means a flip: the flip toggles, so the same delegate serves both
        /// directions. The 90 and 270 rotations are recorded as each other's inverse. A 180-degree
        /// rotation records nothing.
        /// </summary>
        private void FlipRotateChanged(FlipRotateInfo flipRotateInfo)
        {
            switch (flipRotateInfo.Angle)
            {
                case RotationAngle.None:
                    _cropHistoryManager.RecordAction(() => FlipImage(flipRotateInfo), () => FlipImage(flipRotateInfo));
                    break;
                case RotationAngle.Rotate270:
                    _cropHistoryManager.RecordAction(() => RotateAngle(270), () => RotateAngle(90));
                    break;
                case RotationAngle.Rotate180:
                    break;
                case RotationAngle.Rotate90:
                    _cropHistoryManager.RecordAction(() => RotateAngle(90), () => RotateAngle(270));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// After the bitmap is rebuilt, the model is told to refresh its crop state.
        /// </summary>
        private void FlipImage(FlipRotateInfo flipRotateInfo)
        {
            FlipCropImage(flipRotateInfo.FlipVertical, flipRotateInfo.FlipHorizontal);
            _model.UpdateCropChanged();
        }

        /// <summary>
        /// The model's rotate angle is set before the bitmap is rotated, and the model is notified
        /// after both have happened.
        /// </summary>
        private void RotateAngle(int angle)
        {
            _model.SetRotateAngle(angle);
            RotateCropImage(angle);
            _model.UpdateCropChanged();
        }

        /// <summary>
        /// Rotates by 90 or 270 degrees, so width and height swap for the image and the crop alike;
        /// for example, a 3000x1200 source with a 900x600 crop becomes 1200x3000 with a 600x900
        /// crop. The fine crop angle and the ratio are kept as they are.
        /// </summary>
        private void RotateCropImage(int angle)
        {
            BitmapSource sourceImage = CropInstance?.GetSourceImage();
            // Using the previous rotated size lets rotations chain; only the first rotation falls
            // back to the render-rect size.
            var sourcePixelSize = _updatedSize.IsEmpty ? GetImageSize() : _updatedSize;
            var cropAdjustment = GetActualCropAdjustment();
            var updatedSize = new IntSize(sourcePixelSize.Height, sourcePixelSize.Width);
            BitmapSource updatedImage = FlipRotateHelper.ApplyRotate(sourceImage, angle);
            var initialCropPixelSize = new IntSize(cropAdjustment.CropSize.Height, cropAdjustment.CropSize.Width);
            var orientation = _model.GetOrientationByAngle(angle);
            // The crop center is mapped with the size from before this rotation, because it is
            // still expressed in those coordinates.
            var cropCenter = MiplFlipRotateHelper.GetVisualPoint(cropAdjustment.CropCenter, sourcePixelSize, orientation);
            CropInstance?.SetImageAndImageData(updatedImage, updatedSize, initialCropPixelSize, cropAdjustment.CropAngle, cropCenter, cropAdjustment.CropRatio, true);
            // Stored so the next rotation starts from this swapped size.
            _updatedSize = updatedSize;
        }

        /// <summary>
        /// Each true argument toggles its axis, so flipping the same axis twice returns to the
        /// unflipped state.
        /// </summary>
        private void FlipCropImage(bool flipVertical, bool flipHorizontal)
        {
            if (flipVertical)
            {
                _flipV = !_flipV;
            }

            if (flipHorizontal)
            {
                _flipH = !_flipH;
            }

            // The bitmap is always rebuilt from the untransformed image in a fixed order, flip
            // first and then rotate by the model's current angle, so repeated flips never stack on
            // an earlier rotated result.
            var sourceImage = FlipRotateHelper.ApplyFlip(_imageWithoutCrop, _flipV, _flipH);

            var rotatedAngle = _model.GetRotateAngle();

            if (rotatedAngle != 0)
            {
                sourceImage = FlipRotateHelper.ApplyRotate(sourceImage, rotatedAngle);
            }

            // UpdateImage swaps the bitmap only; the crop size, center and angle on the control
            // are left as they are.
            CropInstance?.UpdateImage(sourceImage);
        }

        /// <summary>
        /// Maps a UI ratio to a crop mode. Several ratios share one mode (both 4:3 variants, both
        /// golden-ratio variants, and most orientation pairs), and CropModeChanging expands them
        /// back using the image orientation. Values not listed return Original.
        /// </summary>
        private static CropModeEnum GetCropMode(CropRatioEnum cropRatio)
        {
            switch (cropRatio)
            {
                case CropRatioEnum.Original:
                    return CropModeEnum.Original;

                case CropRatioEnum.Custom:
                    return CropModeEnum.Custom;

                case CropRatioEnum.Square:
                    return CropModeEnum.Square;

                case CropRatioEnum.Sq135Rect:
                    return CropModeEnum.FourByThreeRect;

                case CropRatioEnum.Film35Rect:
                    return CropModeEnum.FourByThreeRect;

                case CropRatioEnum.Φ23Rect:
                    return CropModeEnum.GoldenRatioRect;

                case CropRatioEnum.Φ32Rect:
                    return CropModeEnum.GoldenRatioRect;

                case CropRatioEnum.hRect_103:
                    return CropModeEnum.HDTVRect;

                case CropRatioEnum.hRect_219:
                    return CropModeEnum.hRect_219;

                case CropRatioEnum.hRect_169:
                    return CropModeEnum.hRect_169;

                case CropRatioEnum.hRect_1610:
                    return CropModeEnum.hRect_1610;

                case CropRatioEnum.hRect_32:
                    return CropModeEnum.vRect_32;

                case CropRatioEnum.hRect_75:
                    return CropModeEnum.vRect_75;

                case CropRatioEnum.hRect_54:
                    return CropModeEnum.vRect_45;

                case CropRatioEnum.hRect_85:
                    return CropModeEnum.hRect_85;

                case CropRatioEnum.hRect_129:
                    return CropModeEnum.vRect_129;

                case CropRatioEnum.Φ16Rect:
                    return CropModeEnum.Φ16Rect;

                case CropRatioEnum.vRect_129:
                    return CropModeEnum.vRect_129;

                case CropRatioEnum.vRect_58:
                    return CropModeEnum.hRect_85;

                case CropRatioEnum.vRect_45:
                    return CropModeEnum.vRect_45;

                case CropRatioEnum.vRect_75:
                    return CropModeEnum.vRect_75;

                case CropRatioEnum.vRect_32:
                    return CropModeEnum.vRect_32;

                case CropRatioEnum.vRect_610:
                    return CropModeEnum.hRect_1610;

                case CropRatioEnum.vRect_916:
                    return CropModeEnum.hRect_169;

                case CropRatioEnum.vRect_219:
                    return CropModeEnum.hRect_219;
            }

            // Reached only for ratios that have no case above.
            return CropModeEnum.Original;
        }

        /// <summary>
        /// Inverse of GetCropMode: modes that stand for an orientation pair are resolved by
        /// IsLandscapeImage. For example, hRect_169 on a 4000x1500 image gives hRect_169, or
        /// vRect_916 after the orientation has been turned. FourByThree and GoldenRatio always
        /// resolve to Sq135Rect and Φ23Rect.
        /// </summary>
        private void CropModeChanging(CropMode cropMode)
        {
            CropRatioEnum ratio;

            switch (cropMode.Mode)
            {
                case CropModeEnum.Original:
                    ratio = CropRatioEnum.Original;
                    break;

                case CropModeEnum.Custom:
                    ratio = CropRatioEnum.Custom;
                    break;

                case CropModeEnum.Square:
                    ratio = CropRatioEnum.Square;
                    break;

                case CropModeEnum.FourByThreeRect:
                    ratio = CropRatioEnum.Sq135Rect;
                    break;

                case CropModeEnum.GoldenRatioRect:
                    ratio = CropRatioEnum.Φ23Rect;
                    break;

                case CropModeEnum.HDTVRect:
                    ratio = CropRatioEnum.hRect_103;
                    break;

                case CropModeEnum.Φ16Rect:
                    ratio = CropRatioEnum.Φ16Rect;
                    break;

                case CropModeEnum.vRect_129:
                    // When there is no composer, IsLandscapeImage returns false, so these pairs
                    // fall back to their vertical variant.
                    ratio = (IsLandscapeImage()) ? CropRatioEnum.hRect_129 : CropRatioEnum.vRect_129;
                    break;

                case CropModeEnum.vRect_58:
                case CropModeEnum.hRect_85:
                    ratio = (IsLandscapeImage()) ? CropRatioEnum.hRect_85 : CropRatioEnum.vRect_58;
                    break;

                case CropModeEnum.vRect_45:
                case CropModeEnum.hRect_54:
                    ratio = (IsLandscapeImage()) ? CropRatioEnum.hRect_54 : CropRatioEnum.vRect_45;
                    break;

                case CropModeEnum.vRect_75:
                case CropModeEnum.hRect_75:
                    ratio = (IsLandscapeImage()) ? CropRatioEnum.hRect_75 : CropRatioEnum.vRect_75;
                    break;

                case CropModeEnum.vRect_32:
                case CropModeEnum.hRect_32:
                    ratio = (IsLandscapeImage()) ? CropRatioEnum.hRect_32 : CropRatioEnum.vRect_32;
                    break;

                case CropModeEnum.vRect_610:
                case CropModeEnum.hRect_1610:
                    ratio = (IsLandscapeImage()) ? CropRatioEnum.hRect_1610 : CropRatioEnum.vRect_610;
                    break;

                case CropModeEnum.vRect_916:
                case CropModeEnum.hRect_169:
                    ratio = (IsLandscapeImage()) ? CropRatioEnum.hRect_169 : CropRatioEnum.vRect_916;
                    break;

                case CropModeEnum.vRect_219:
                case CropModeEnum.hRect_219:
                    ratio = (IsLandscapeImage()) ? CropRatioEnum.hRect_219 : CropRatioEnum.vRect_219;
                    break;

                default:
                    ratio = CropRatioEnum.Original;
                    break;
            }

            // The custom width and height from the mode go to the control unchanged; for preset
            // ratios the control decides whether to use them.
            CropInstance?.SetCropRatio(ratio, cropMode.CustomModeWidth, cropMode.CustomModeHeight);
        }

        /// <summary>
        /// Returns false when no composer exists. A square image also counts as not landscape,
        /// because the comparison is strict.
        /// </summary>
        private bool IsLandscapeImage()
        {
            if (_imageComposerStorage.CurrentImageComposer == null)
            {
                return false;
            }

            var imageSize = GetImageSize();

            var isLanscape = imageSize.Width > imageSize.Height;

            // A 90-degree orientation change swaps the answer; for example, a 4000x1500 image
            // rotated once reports portrait.
            return _model.IsOrientationChanged() ? !isLanscape : isLanscape;
        }

        /// <summary>
        /// Maps the current ratio to its transposed counterpart, such as hRect_169 to vRect_916 or
        /// Φ23Rect to Φ32Rect. Original, Custom, Square and Φ16Rect map to themselves.
        /// </summary>
        private void RotateCrop()
        {
            var isResetRatio = false;
            CropRatioEnum ratio;

            switch (CropRatio)
            {
                case CropRatioEnum.Original:
                    ratio = CropRatioEnum.Original;
                    break;

                case CropRatioEnum.Custom:
                    ratio = CropRatioEnum.Custom;
                    break;

                case CropRatioEnum.Square:
                    ratio = CropRatioEnum.Square;
                    break;

                case CropRatioEnum.Sq135Rect:
                    ratio = CropRatioEnum.Film35Rect;
                    break;

                case CropRatioEnum.Film35Rect:
                    ratio = CropRatioEnum.Sq135Rect;
                    break;

                case CropRatioEnum.Φ23Rect:
                    ratio = CropRatioEnum.Φ32Rect;
                    break;

                case CropRatioEnum.Φ32Rect:
                    ratio = CropRatioEnum.Φ23Rect;
                    break;

                // hRect_103 has no transposed counterpart here and falls back to Original, which
                // also triggers the pixel transpose below.
                case CropRatioEnum.hRect_103:
                    ratio = CropRatioEnum.Original;
                    break;

                case CropRatioEnum.hRect_219:
                    ratio = CropRatioEnum.vRect_219;
                    break;

                case CropRatioEnum.hRect_169:
                    ratio = CropRatioEnum.vRect_916;
                    break;

                case CropRatioEnum.hRect_1610:
                    ratio = CropRatioEnum.vRect_610;
                    break;

                case CropRatioEnum.hRect_32:
                    ratio = CropRatioEnum.vRect_32;
                    break;

                case CropRatioEnum.hRect_75:
                    ratio = CropRatioEnum.vRect_75;
                    break;

                case CropRatioEnum.hRect_54:
                    ratio = CropRatioEnum.vRect_45;
                    break;

                case CropRatioEnum.hRect_85:
                    ratio = CropRatioEnum.vRect_58;
                    break;

                case CropRatioEnum.hRect_129:
                    ratio = CropRatioEnum.vRect_129;
                    break;

                case CropRatioEnum.Φ16Rect:
                    ratio = CropRatioEnum.Φ16Rect;
                    break;

                case CropRatioEnum.vRect_129:
                    ratio = CropRatioEnum.hRect_129;
                    break;

                case CropRatioEnum.vRect_58:
                    ratio = CropRatioEnum.hRect_85;
                    break;

                case CropRatioEnum.vRect_45:
                    ratio = CropRatioEnum.hRect_54;
                    break;

                case CropRatioEnum.vRect_75:
                    ratio = CropRatioEnum.hRect_75;
                    break;

                case CropRatioEnum.vRect_32:
                    ratio = CropRatioEnum.hRect_32;
                    break;

                case CropRatioEnum.vRect_610:
                    ratio = CropRatioEnum.hRect_1610;
                    break;

                case CropRatioEnum.vRect_916:
                    ratio = CropRatioEnum.hRect_169;
                    break;

                case CropRatioEnum.vRect_219:
                    ratio = CropRatioEnum.hRect_219;
                    break;

                default:
                    ratio = CropRatioEnum.Original;
                    break;
            }

            // An Original crop has no ratio to turn, so its pixel width and height are swapped
            // directly instead.
            if (ratio == CropRatioEnum.Original)
            {
                isResetRatio = true;
            }

            // Skipped when the ratio maps to itself (Original, Custom, Square or Φ16Rect), avoiding
            // a redundant ratio reset.
            if (CropRatio != ratio)
            {
                CropInstance?.SetCropRatio(ratio, double.NaN, double.NaN);
            }

            // For Original, the control keeps its ratio and only the pixel dimensions are
            // exchanged. Custom maps to itself and gets neither step.
            if (isResetRatio)
            {
                TransposedCrop();
            }
        }

        /// <summary>
        /// The width is saved first because setting the control's width can change CropWidthInPixel
        /// before the height is set; for example, 1200x800 becomes width 800 and then height 1200.
        /// A width of 0 is treated as no crop yet and skipped.
        /// </summary>
        private void TransposedCrop()
        {
            var width = CropWidthInPixel;
            if (CropWidthInPixel != 0)
            {
                CropWidthChanging(CropHeightInPixel);
                CropHeightChanging(width);
            }
        }

        /// <summary>
        /// Captures the angle and crop size from before the change so the second action can bring
        /// them back.
        /// </summary>
        private void CropAngleChanging(double angle)
        {
            // The control's image angle has the opposite sign to CropAngle, so the value is
            // negated before it is stored for the restore.
            var initialAngle = -CropAngle;
            var initialCropWidth = CropWidthInPixel;
            var initialCropHeight = CropHeightInPixel;

            void UndoAction()
            {
                // The new angle is applied with its sign adjusted for the current flips.
                var newAngle = GetFlippedAngle(angle);
                _dispatcher.Invoke(() => CropInstance?.SetImageAngle(newAngle));
            }

            void RedoAction()
            {
                _dispatcher.Invoke(() =>
                {
                    // Width and height are restored as well as the angle.
                    CropInstance?.SetImageAngle(initialAngle);
                    CropInstance?.SetCropPixelWidth(initialCropWidth);
                    CropInstance?.SetCropPixelHeight(initialCropHeight);
                });
            }

            _cropHistoryManager.RecordAction(UndoAction, RedoAction);
        }

        /// <summary>
        /// One mirror reverses the direction of rotation, while two mirrors together act like a
        /// 180-degree turn and keep it. For example, with only _flipH set, 5 becomes -5; with both
        /// set, 5 stays 5.
        /// </summary>
        private double GetFlippedAngle(double angle)
        {
            var newAngle = angle;
            if (_flipH != _flipV)
            {
                newAngle = -angle;
            }

            return newAngle;
        }

        /// <summary>
        /// Stores the flag and tells the control whether a rotation drag is in progress.
        /// </summary>
        private void CropAngleIsChanging(bool isChanging)
        {
            _isAngleChanging = isChanging;
            CropInstance?.SetIsRotating(_isAngleChanging);
        }

        private void CropWidthChanging(int width)
        {
            CropInstance?.SetCropPixelWidth(width);
        }

        private void CropHeightChanging(int height)
        {
            CropInstance?.SetCropPixelHeight(height);
        }

        /// <summary>
        /// Setting the property runs its callback, which sends the value back to the model before
        /// the control is updated.
        /// </summary>
        private void CropIsGoldenRatioChanged(bool isGoldenRatio)
        {
            IsGoldenRatio = isGoldenRatio;
            CropInstance?.SetGoldenRatio(isGoldenRatio);
        }

        /// <summary>
        /// Snapshot in render-rect coordinates. The location is clamped at zero, the ratio comes
        /// from CropHelper, and the flips are the toggles accumulated here.
        /// </summary>
        private CropAdjustment GetActualCropAdjustment()
        {
            return new CropAdjustment()
            {
                CropAngle = CropAngle,
                CropCenter = CropCenterInPixel,
                CropSize = new IntSize(CropWidthInPixel, CropHeightInPixel),
                CropLocation = GetCropLocation(),
                CropRatio = GetCropRatioSize(),
                FlipH = _flipH,
                FlipV = _flipV
            };
        }

        /// <summary>
        /// Return crop adjustments in coordinates of preview size.
        /// </summary>
        private CropAdjustment GetCropAdjustmentInPreviewSize()
        {
            // The factor is render size divided by preview size, and every coordinate is divided
            // by it. For example, a 4000x2000 render with a 2000x1000 preview gives 2 on each
            // axis, so a center of (1800, 900) becomes (900, 450).
            var imageSize = GetImageSize();
            var sizeCoefficient = new Point((double)imageSize.Width / _cropPreviewSize.Width, (double)imageSize.Height / _cropPreviewSize.Height);
            var cropLocation = GetCropLocation();
            var cropRatio = GetCropRatioSize();
            return new CropAdjustment()
            {
                CropAngle = CropAngle,
                CropCenter = new IntPoint((int)Math.Round(CropCenterInPixel.X / sizeCoefficient.X), (int)Math.Round(CropCenterInPixel.Y / sizeCoefficient.Y)),
                CropSize = new IntSize((int)Math.Round(CropWidthInPixel / sizeCoefficient.X), (int)Math.Round(CropHeightInPixel / sizeCoefficient.Y)),
                CropLocation = new IntPoint((int)Math.Round(cropLocation.X / sizeCoefficient.X), (int)Math.Round(cropLocation.Y / sizeCoefficient.Y)),
                CropRatio = new DoubleSize(cropRatio.Width / sizeCoefficient.X, cropRatio.Height / sizeCoefficient.Y),
                FlipH = _flipH,
                FlipV = _flipV
            };
        }

        /// <summary>
        /// Negative coordinates are raised to 0; for example, (-12, 40) becomes (0, 40). Values
        /// past the right or bottom edge are not clamped.
        /// </summary>
        private IntPoint GetCropLocation()
        {
            var cropLocation = CropLocationInPixel;
            if (cropLocation.X < 0)
            {
                cropLocation.X = 0;
            }

            if (cropLocation.Y < 0)
            {
                cropLocation.Y = 0;
            }

            return cropLocation;
        }

        private double GetActualPixelToUnitRatio()
        {
            return PixelToUnitRatio;
        }

        /// <summary>
        /// Turns the ratio choice, plus the custom width and height, into a concrete
        /// width-by-height ratio.
        /// </summary>
        private DoubleSize GetCropRatioSize()
        {
            return _cropHelper.GetCropRatioSize(CropRatio, CustomRatioWidth, CustomRatioHeight);
        }

        /// <summary>
        /// One-shot handler: it detaches itself first, so a later CropEntered from the same
        /// composer is ignored until OnNavigatedTo subscribes again.
        /// </summary>
        private void OnCropInit(ICommonImageInfo currentImage, IntRect autoCropRect)
        {
            _imageComposerStorage.CurrentImageComposer.CropEntered -= OnCropInit;

            // Only CreatedImageInfo carries a bitmap. For any other type, everything inside the if
            // is skipped, but the tail below still runs.
            _imageWithoutCrop = (currentImage as ImageProcessing.CreatedImageInfo)?.Bitmap;

            if (_imageWithoutCrop != null)
            {
                _autoCropRect = autoCropRect;
                _cropPreviewSize = currentImage.Size;
                _cropPreviewRect = currentImage.GetRenderRect();
                var fullImageSize = GetImageSize();
                // Without a stored description, a full-image adjustment is used; that counts as
                // unchanged, so the plain image is shown.
                var cropAdjustment = _imageComposerStorage.CurrentImageComposer.GetCurrentCropDescription() ?? new CropAdjustment(fullImageSize.Width, fullImageSize.Height);

                // A stored crop that differs from the full image is restored: the size, location,
                // angle, ratio and flips are rebuilt into _initialCrop and pushed to the control.
                if (cropAdjustment.IsCropAdjustmentChanged(fullImageSize))
                {
                    var imageCropSize = cropAdjustment.CropSize.IsEmpty ? fullImageSize : cropAdjustment.CropSize;
                    _initialCrop = Common.Core.Models.CropHelper.GetCropAdjustment(imageCropSize, cropAdjustment.CropLocation, cropAdjustment.CropAngle, cropAdjustment.CropRatio, cropAdjustment.FlipH, cropAdjustment.FlipV);
                    // Splits the stored angle into quarter turns and a remainder. For example,
                    // 97.4 rounds to 97, and integer division by 90 gives 1, so the image turns 90
                    // degrees and the control receives 7.4 degrees.
                    var rotatedAngle = ((int)Math.Round(_initialCrop.CropAngle) / 90) * 90;
                    _model.SetRotateAngle(rotatedAngle);
                    var imageOrientation = _model.GetImageOrientation();
                    var initialAngle = _initialCrop.CropAngle - rotatedAngle;
                    // Only positive quarter turns rotate the bitmap; the model still receives the
                    // computed angle in all cases.
                    var updatedImage = rotatedAngle > 0 ? FlipRotateHelper.ApplyRotate(_imageWithoutCrop, rotatedAngle) : _imageWithoutCrop;
                    // Setting _updatedSize here makes later rotations start from the restored
                    // orientation's size.
                    _updatedSize = MiplFlipRotateHelper.GetFlipRotateSize(fullImageSize, imageOrientation);
                    _dispatcher.Invoke(() =>
                    {
                        CropInstance?.UpdateImage(updatedImage);
                        CropInstance?.SetImageData(_updatedSize, _initialCrop.CropSize, initialAngle, MiplFlipRotateHelper.GetVisualPoint(_initialCrop.CropCenter, fullImageSize, imageOrientation), _initialCrop.CropRatio, true);
                        // The ratio is reset to Original after the crop data has been applied.
                        CropInstance?.SetCropRatio(CropRatioEnum.Original, double.NaN, double.NaN);
                    });

                    // Flips are applied last through FlipCropImage, which toggles from the current
                    // state and reapplies the model's rotate angle set above, so SetRotateAngle
                    // must run first.
                    if (cropAdjustment.FlipV || cropAdjustment.FlipH)
                    {
                        FlipCropImage(cropAdjustment.FlipV, cropAdjustment.FlipH);
                    }
                }
                else
                {
                    // With no stored crop, the plain bitmap is shown at the render-rect size.
                    Image = _imageWithoutCrop;
                    _dispatcher.Invoke(() =>
                    {
                        CropInstance?.SetImage(_imageWithoutCrop, fullImageSize);
                        CropInstance?.SetCropRatio(CropRatioEnum.Original, double.NaN, double.NaN);
                    });
                }
            }

            // Order matters: the control is marked loaded, the snapshot is taken before the auto
            // crop changes anything, and only then is the image shown and GoNext enabled.
            _model.SetIsCropControlLoaded(true);
            _initialCropAdjustment = GetActualCropAdjustment();
            // Runs on the dispatcher because the auto crop updates the control through
            // OnCropChanged.
            _dispatcher.Invoke(AutoCropCommandExecute);
            IsImageVisible = true;
            GoNextCommand.RaiseCanExecuteChanged();
            _logger.WriteLogEnd($"Crop & Rotate Launch");
        }

        /// <summary>
        /// Captures the full state, including the rotated size, flips, rotate angle, crop geometry,
        /// ratio and bitmap, so a reset can be reversed.
        /// </summary>
        private void ResetCrop()
        {
            var initialSize = _updatedSize;
            var initialFlipH = _flipH;
            var initialFlipV = _flipV;
            var rotatedAngle = _model.GetRotateAngle();
            var imageSize = GetImageSize();
            var imageOrientation = _model.GetImageOrientation();
            var sourcePixelSize = MiplFlipRotateHelper.GetFlipRotateSize(imageSize, imageOrientation);
            var initialCropPixelSize = new IntSize(CropWidthInPixel, CropHeightInPixel);
            var intialAngle = CropAngle;
            var initialCropCenter = CropCenterInPixel;
            var initialCropRatio = GetCropRatioSize();
            var initialRatio = CropRatio;
            // The current bitmap is kept so the restore can put back the rotated and flipped image
            // as it was.
            BitmapSource initialSource = CropInstance?.GetSourceImage();

            // Repeats the reset: clears the control and its flips and rotation, then resets the
            // model's angle.
            void UndoAction()
            {
                CropInstance?.ResetImageData();
                FlipRotateReseted();
                _model.ResetAngle();
            }

            void RedoAction()
            {
                // The last argument is true for every ratio except Custom.
                CropInstance?.SetImageAndImageData(initialSource, sourcePixelSize, initialCropPixelSize, intialAngle, initialCropCenter, initialCropRatio, initialRatio != CropRatioEnum.Custom);
                _model.SetRotateAngle(rotatedAngle);
                _updatedSize = initialSize;
                _flipH = initialFlipH;
                _flipV = initialFlipV;
            }

            // The reset is applied here directly, which is why it is recorded with
            // RecordActionWithoutExecute below.
            CropInstance?.ResetImageData();

            _cropHistoryManager.RecordActionWithoutExecute(UndoAction, RedoAction);
        }

        /// <summary>
        /// When no auto-crop rectangle was received, nothing changes. Otherwise the crop goes
        /// through OnCropChanged so it lands in the history, and the reset flag is then cleared
        /// because the auto crop counts as the baseline.
        /// </summary>
        private void AutoCropCommandExecute()
        {
            if (_autoCropRect != IntRect.Empty)
            {
                OnCropChanged(GetCropAdjustmentFromRect(_autoCropRect));
                IsCanReset = false;
                OnDataUpdated();
            }
        }

        /// <summary>
        /// Retrun CropAdjustment is adjusted for current selected size.
        /// </summary>
        private CropAdjustment GetCropAdjustmentFromRect(IntRect rect)
        {
            // Converts a rectangle from preview coordinates to render-rect coordinates by
            // multiplying. For example, a 2000x1000 preview with a 4000x2000 render and a
            // rectangle of (100, 50, 1800, 900) gives a size of 3600x1800, a location of (200,
            // 100) and a center of (2000, 1000).
            var imageSize = GetImageSize();
            var sizeCoefficient = new Point((double)imageSize.Width / _cropPreviewSize.Width, (double)imageSize.Height / _cropPreviewSize.Height);
            // The center is taken with integer division before scaling, so an odd width loses its
            // half pixel; for example, a width of 1801 adds 900.
            var cropCenter = new IntPoint(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
            return new CropAdjustment()
            {
                CropSize = new IntSize((int)Math.Round(rect.Width * sizeCoefficient.X), (int)Math.Round(rect.Height * sizeCoefficient.Y)),
                CropLocation = new IntPoint((int)Math.Round(rect.X * sizeCoefficient.X), (int)Math.Round(rect.Y * sizeCoefficient.Y)),
                CropCenter = new IntPoint((int)Math.Round(cropCenter.X * sizeCoefficient.X), (int)Math.Round(cropCenter.Y * sizeCoefficient.Y)),
                CropRatio = new DoubleSize(rect.Width * sizeCoefficient.X, rect.Height * sizeCoefficient.Y),
            };
        }

        /// <summary>
        /// Pairs the current crop with the restored initial crop in the image operation history;
        /// the redo delegate is passed first and the undo delegate second.
        /// </summary>
        private void ApplyCrop()
        {
            CropAdjustment actualCrop = GetActualCropAdjustment();
            // Falls back to a default adjustment when no stored crop was restored in OnCropInit.
            CropAdjustment initialCrop = _initialCrop ?? new CropAdjustment();

            Func<Task> redoAction = () =>
            {
                _model.CropImage(actualCrop);

                return Task.CompletedTask;
            };

            Func<Task> undoAction = () =>
            {
                _model.CropImage(initialCrop);

                return Task.CompletedTask;
            };

            _historyService.RecordAction(redoAction, undoAction);
        }

        /// <summary>
        /// Places the size label beside the handle under the mouse, using the label's width and
        /// height as units. For example, when not rotating at TL, the offset is (-123 - 13.5, 13.5)
        /// = (-136.5, 13.5). A position of None adds no offset.
        /// </summary>
        private Point GetSizeViewerPosition()
        {
            Point offset;

            // While rotating, a different offset table is used, moving the label further from the
            // handle vertically.
            if (IsDragRotating)
            {
                offset = CurrentPosition switch
                {
                    PointPositionEnum.TR => new Point(SizeViewerHeight, 0),
                    PointPositionEnum.T => new Point(-SizeViewerWidth / 2 + SizeViewerHeight / 2, 0),
                    PointPositionEnum.TL => new Point(-SizeViewerWidth, 0),
                    PointPositionEnum.L => new Point(-SizeViewerWidth - SizeViewerHeight / 2, -SizeViewerHeight),
                    PointPositionEnum.BL => new Point(-SizeViewerWidth, -SizeViewerHeight * 2),
                    PointPositionEnum.B => new Point(-SizeViewerWidth / 2 + SizeViewerHeight / 2, -SizeViewerHeight * 2),
                    PointPositionEnum.BR => new Point(SizeViewerHeight, -SizeViewerHeight * 2),
                    PointPositionEnum.R => new Point(SizeViewerHeight, -SizeViewerHeight),
                    _ => new Point(0, 0)
                };
            }
            else
            {
                offset = CurrentPosition switch
                {
                    PointPositionEnum.TR => new Point(SizeViewerHeight / 2, SizeViewerHeight / 2),
                    PointPositionEnum.T => new Point(-SizeViewerWidth / 2, SizeViewerHeight / 2),
                    PointPositionEnum.TL => new Point(-SizeViewerWidth - SizeViewerHeight / 2, SizeViewerHeight / 2),
                    PointPositionEnum.L => new Point(-SizeViewerWidth - SizeViewerHeight / 2, -SizeViewerHeight / 2),
                    PointPositionEnum.BL => new Point(-SizeViewerWidth - SizeViewerHeight / 2, -SizeViewerHeight * 1.5),
                    PointPositionEnum.B => new Point(-SizeViewerWidth / 2, -SizeViewerHeight * 1.5),
                    PointPositionEnum.BR => new Point(SizeViewerHeight / 2, -SizeViewerHeight * 1.5),
                    PointPositionEnum.R => new Point(SizeViewerHeight / 2, -SizeViewerHeight / 2),
                    _ => new Point(0, 0)
                };
            }

            // Point is a struct, so Offset changes only this local copy and leaves
            // CurrentMousePosition unchanged.
            var targetPoint = CurrentMousePosition;
            targetPoint.Offset(offset.X, offset.Y);
            return targetPoint;
        }

        #endregion Private Methods
    }
}
