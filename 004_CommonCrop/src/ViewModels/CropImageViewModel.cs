/*
 * Drives an interactive crop control from a CropImageModel and back again. The constructor gives
 * the model a set of callbacks, so changes the model makes to ratio, size, angle, golden ratio,
 * flip or rotation are applied straight to CropInstance. Edits that arrive through this view
 * model's bound properties are passed on to the model. CropInstance must be set before
 * LoadedCommand runs. Loading fills the control from the image document, or from the composer when
 * there is none, records the starting crop and tells the model the control is loaded. Leaving the
 * page applies the crop through the model while a progress indicator shows.
 */
using System;
using System.Windows;
using Unity;
using System.Drawing;
using System.Windows.Media.Imaging;
using Common.Core;
using Common.Core.DataModels;
using Cropping.Enums;
using Prism.Commands;
using Common.Crop.Models;
using Common.Crop.Views;
using Cropping.Interfaces;

using Common.Core.Models;

using Common.Infrastructure.Logics;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;

using Point = System.Windows.Point;
using Size = System.Drawing.Size;
using Common.Core.Interfaces;
using System.Threading.Tasks;
using Common.MVVM;

using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;

namespace Common.Crop.ViewModels
{
	/// <summary>
	/// Most setters ignore an equal value, so assigning the same value again neither raises
	/// PropertyChanged nor reaches the model.
	/// </summary>
	public class CropImageViewModel : ObservableItem, ICropImageViewModel, Core.Interfaces.INavigateAwareAsync
	{
		#region Fields

		private CropImageModel _model;
		/// <summary>
		/// Crop as it stood right after loading; it stays null until a load completes, and the
		/// model reads it through GetInitialCropAdjustment.
		/// </summary>
		private CropAdjustment _initialCropAdjustment = null;

		private BitmapSource _image = null;

		private int _cropHeightInPixel = 0;
		private int _cropWidthInPixel = 0;
		private double _cropAngle = 0.0;
		private double _imageAngle = 0.0;
		/// <summary>
		/// True between CropAngleIsChanging(true) and CropAngleIsChanging(false); it makes
		/// CropAngleChanging use the processing form of the angle call.
		/// </summary>
		private bool _isAngleChanging;
		private bool _isGoldenRatio = false;
		private bool _isDragRotating;

		private ICrop _cropInstance = null;
		private System.Drawing.Point _cropCenterInPixel = new System.Drawing.Point(0, 0);
		private System.Drawing.Point _cropLocationInPixel = new System.Drawing.Point(0, 0);
		private CropRatioEnum _cropRatio = CropRatioEnum.Square;
		/// <summary>
		/// Sides of a custom ratio; they reach the model only inside the CropMode built when
		/// CropRatio changes.
		/// </summary>
		private double _customRatioWidth = 0;
		private double _customRatioHeight = 0;
		private PointPositionEnum _currentPosition = PointPositionEnum.None;
		private System.Windows.Point _currentMousePosition = new Point();
		/// <summary>
		/// Size of the size readout box; Init sets it to 123 by 27, and GetSizeViwerPosition
		/// computes its offsets from these two values.
		/// </summary>
		private double _sizeViewerWidth = 0;
		private double _sizeViewerHeight = 0;

		private IRenderManager _renderManager;
		#endregion


		#region Properties

		#region public properties

		/// <summary>
		/// Chosen in Init according to the running application.
		/// </summary>
		public FrameworkElement ToolbarView
		{
			get { return _toolbarView; }
			set
			{
				if (Equals(_toolbarView, value))
				{
					return;
				}

				_toolbarView = value;
				RaisePropertyChanged(() => ToolbarView);
			}
		}

		/// <summary>
		/// Get or set crop instance
		/// </summary>
		public ICrop CropInstance
		{
			get { return _cropInstance; }
			set
			{
				if (_cropInstance != value)
				{
					_cropInstance = value;
					RaisePropertyChanged(() => CropInstance);
				}
			}
		}

		/// <summary>
		/// Get or set Crop height value
		/// </summary>
		public int CropHeightInPixel
		{
			get
			{
				return _cropHeightInPixel;
			}
			set
			{
				if (_cropHeightInPixel != value)
				{
					_cropHeightInPixel = value;
					RaisePropertyChanged(() => CropHeightInPixel);
					// Each accepted change is passed on to the model after bindings are notified.
					_model.CropHeightChanged(CropHeightInPixel);
				}
			}
		}

		/// <summary>
		/// Get or set Crop width value
		/// </summary>
		public int CropWidthInPixel
		{
			get
			{
				return _cropWidthInPixel;
			}
			set
			{
				if (_cropWidthInPixel != value)
				{
					_cropWidthInPixel = value;
					RaisePropertyChanged(() => CropWidthInPixel);
					_model.CropWidthChanged(CropWidthInPixel);
				}
			}
		}

		/// <summary>
		/// Get or set Crop angle value
		/// </summary>
		public double CropAngle
		{
			get
			{
				return _cropAngle;
			}
			set
			{
				if (_cropAngle != value)
				{
					// Unlike ImageAngle, a change here is only published to bindings and is not
					// forwarded to the model.
					_cropAngle = value;
					RaisePropertyChanged(() => CropAngle);
				}
			}
		}

		/// <summary>
		/// Get or set Image angle value
		/// </summary>
		public double ImageAngle
		{
			get
			{
				return _imageAngle;
			}
			set
			{
				if (_imageAngle != value)
				{
					_imageAngle = value;
					RaisePropertyChanged(() => ImageAngle);
					// The image angle is what the model receives as the crop angle.
					_model.CropAngleChanged(ImageAngle);
				}
			}
		}

		public bool IsDragRotating
		{
			get
			{
				return _isDragRotating;
			}
			set
			{
				if (_isDragRotating != value)
				{
					_isDragRotating = value;
					RaisePropertyChanged(() => IsDragRotating);
				}
			}
		}

		/// <summary>
		/// Get or set golden ratio flag
		/// </summary>
		public bool IsGoldenRatio
		{
			get
			{
				return _isGoldenRatio;
			}
			set
			{
				if (_isGoldenRatio != value)
				{
					_isGoldenRatio = value;
					RaisePropertyChanged(() => IsGoldenRatio);
					// CropIsGoldenRatioChanged also sets this property, so a flag coming from the
					// model is handed back to it only when it differs from the stored one.
					_model.CropIsGoldenRatioChanged(IsGoldenRatio);
				}
			}
		}

		/// <summary>
		/// Get or set Center of crop in pixel
		/// </summary>
		public System.Drawing.Point CropCenterInPixel
		{
			get
			{
				return _cropCenterInPixel;
			}
			set
			{
				if (_cropCenterInPixel != value)
				{
					_cropCenterInPixel = value;
					RaisePropertyChanged(() => CropCenterInPixel);
				}
			}
		}

		/// <summary>
		/// Get or set Location of crop in pixel
		/// </summary>
		public System.Drawing.Point CropLocationInPixel
		{
			get
			{
				return _cropLocationInPixel;
			}
			set
			{
				if (_cropLocationInPixel != value)
				{
					_cropLocationInPixel = value;
					RaisePropertyChanged(() => CropLocationInPixel);
				}
			}
		}

		/// <summary>
		/// Get or set current image
		/// </summary>
		public BitmapSource Image
		{
			get
			{
				return _image;
			}
			private set
			{
				if (_image != value)
				{
					_image = value;
					RaisePropertyChanged(() => Image);
				}
			}
		}

		/// <summary>
		/// Get or set crop ratio value
		/// </summary>
		public CropRatioEnum CropRatio
		{
			get { return _cropRatio; }
			set
			{
				if (_cropRatio != value)
				{
					_cropRatio = value;
					RaisePropertyChanged(() => CropRatio);

					// Custom sides are read at this moment; changing CustomRatioWidth or
					// CustomRatioHeight later does not notify the model until the ratio itself
					// changes again.
					var cropMode = new Infrastructure.DataModels.CropMode(GetCropModeChanged(CropRatio), CustomRatioWidth, CustomRatioHeight);
					
					_model.CropModeChanged(cropMode);
				}
			}
		}

		/// <summary>
		/// Get or set crop custom ratio width value
		/// </summary>
		public double CustomRatioWidth
		{
			get { return _customRatioWidth; }
			set
			{
				if (_customRatioWidth != value)
				{
					_customRatioWidth = value;
					RaisePropertyChanged(() => CustomRatioWidth);
				}
			}
		}

		/// <summary>
		/// Get or set crop custom ratio height
		/// </summary>
		public double CustomRatioHeight
		{
			get { return _customRatioHeight; }
			set
			{
				if (_customRatioHeight != value)
				{
					_customRatioHeight = value;
					RaisePropertyChanged(() => CustomRatioHeight);
				}
			}
		}

		/// <summary>
		/// Get or set view current crop angle point position
		/// </summary>
		public PointPositionEnum CurrentPosition
		{
			get
			{
				return _currentPosition;
			}
			set
			{
				if (_currentPosition != value)
				{
					_currentPosition = value;
					RaisePropertyChanged(() => CurrentPosition);
					// SizeViewerVisibility is derived from CurrentPosition, so it is re-published
					// here.
					RaisePropertyChanged(() => SizeViewerVisibility);
				}
			}
		}

		/// <summary>
		/// Get or set mouse position
		/// </summary>
		public Point CurrentMousePosition
		{
			get
			{
				return _currentMousePosition;
			}
			set
			{
				if (_currentMousePosition != value)
				{
					_currentMousePosition = value;
					RaisePropertyChanged(() => CurrentMousePosition);
					// SizeViwerPosition is recomputed from the mouse position on every read, so it
					// is re-published whenever the mouse moves.
					RaisePropertyChanged(() => SizeViwerPosition);
				}
			}
		}

		/// <summary>
		/// Get or set size viewer width
		/// </summary>
		public double SizeViewerWidth
		{
			get { return _sizeViewerWidth; }
			set
			{
				if (_sizeViewerWidth != value)
				{
					_sizeViewerWidth = value;
					RaisePropertyChanged(() => SizeViewerWidth);
				}
			}
		}

		/// <summary>
		/// Get or set size viewer height
		/// </summary>
		public double SizeViewerHeight
		{
			get { return _sizeViewerHeight; }
			set
			{
				if (_sizeViewerHeight != value)
				{
					_sizeViewerHeight = value;
					RaisePropertyChanged(() => SizeViewerHeight);
				}
			}
		}

		/// <summary>
		/// Get/Set size viewer visibility
		/// </summary>
		public Visibility SizeViewerVisibility
		{
			get
			{
				// Any handle position other than None shows the readout.
				if (CurrentPosition != PointPositionEnum.None)
				{
					return Visibility.Visible;
				}
				return Visibility.Collapsed;
			}
		}

		public Point SizeViwerPosition
		{
			get { return GetSizeViwerPosition(); }
		}

		private DelegateCommand _loadedCommand;

		/// <summary>
		/// Gets the LoadedCommand.
		/// </summary>
		public DelegateCommand LoadedCommand
		{
			get
			{
				// Created on first read and reused after that.
				return _loadedCommand ?? (_loadedCommand = new DelegateCommand(LoadedCommandExecute));
			}
		}
		#endregion

		private FrameworkElement _toolbarView;

		#endregion

		[InjectionConstructor]
		public CropImageViewModel(
			Core.Interfaces.IRenderManager renderManager,
			Core.Interfaces.ILayersManager layersManager,
			Core.Interfaces.IUIController uiController
			)
		{
			_renderManager = renderManager;
			// The model calls back into this view model through these delegates;
			// GetInitialCropAdjustment is a lambda, so the model reads the field at call time, and
			// the field is null until loading has finished.
			_model = new CropImageModel(uiController, layersManager)
			{
				CropModeChanging = CropModeChanging,
				CropWidthChanging = CropWidthChanging,
				CropHeightChanging = CropHeightChanging,
				CropIsGoldenRatioChanging = CropIsGoldenRatioChanged,
				CropAngleChanging = CropAngleChanging,
				CropAngleIsChanging = CropAngleIsChanging,
				GetActualCropAdjustment = GetActualCropAdjustment,
				GetInitialCropAdjustment =() => _initialCropAdjustment,
				ResetCrop = ResetCrop,
				RotateCrop = RotateCrop,
				FlipRotateChanged = FlipRotateChanged,
				CropAngleManipulationChanged = OnCropAngleManipulationChanged
			};

			// Runs after _model exists; Init writes _cropRatio directly, so no CropModeChanged
			// reaches the model during construction.
			Init();
		}

		/// <summary>
		/// The current image's composer, handed to the view's own crop model.
		/// </summary>
		[Dependency]
		public Infrastructure.ImageProcessing.IImageComposerStorage ImageComposerStorage
		{
			get => _model.ImageComposerStorage;
			set => _model.ImageComposerStorage = value;
		}

		/// <summary>
		/// The edited image's history, handed to the view's own crop model.
		/// </summary>
		[Dependency]
		public Core.Models.History.IImageOperationManager ImageOperations
		{
			get => _model.ImageOperations;
			set => _model.ImageOperations = value;
		}

		public void InitDefaultSettings()
		{
			_model.InitDefaultSettings();
		}

		#region Methods
		private void Init()
		{
			// The toolbar is chosen by application ID; any ID not listed leaves ToolbarView null.
			switch (ApplicationHelper.Instance.AppInfo.ApplicationID)
			{
				case ApplicationIDEnum.Lumriver:
					ToolbarView = new CropToolbarAuroraView();
					break;
				case ApplicationIDEnum.Luminar:
				case ApplicationIDEnum.LuminarAI:
					ToolbarView = new CropToolbarLuminarView();
					break;
			}
			// Set on the field rather than the property, so the model is not told about a mode
			// change here.
			_cropRatio = CropRatioEnum.Square;
			SizeViewerWidth = 123;
			SizeViewerHeight = 27;
		}

		/// <summary>
		/// Records whether the frame's angle is being dragged; GetSizeViwerPosition switches to its
		/// rotating offsets while this is true.
		/// </summary>
		private void OnCropAngleManipulationChanged(bool isManipulate)
		{
			IsDragRotating = isManipulate;
		}

		/// <summary>
		/// Re-fits the control after a flip or rotation and keeps the current crop on the turned
		/// image; it needs both CropInstance and an image document.
		/// </summary>
		private void FlipRotateChanged(FlipRotateInfo flipRotateInfo)
		{
			var baseImage = CropInstance.GetSourceImage();
			var baseSize = _model.GetImageDocument().ImageStorage.ImageInfo.ImageSize;

			var newImageOrientation = flipRotateInfo.GetImageOrientation();
			var newOrientation = flipRotateInfo.FlipRotateDiff;

			// Read before SetImage replaces the control's image, so the crop that gets transformed
			// is the one in the previous orientation.
			var actualCrop = GetActualCropAdjustment();

			// newImageOrientation is the full orientation and sizes the oriented base image.
			// newOrientation is only the change from the previous orientation, and it is applied
			// to a source image that already carries the old one.
			var baseImageWithNewOrientation = MiplFlipRotateHelper.GetFlipRotateSize(baseSize, newImageOrientation);
			var newBase = FlipRotateHelper.ApplyFlipRotateTransform(baseImage, new FlipRotateInfo(newOrientation));

			CropInstance.SetImage(newBase, baseImageWithNewOrientation);

			// Crop size and centre are transformed by that change alone; the centre is mapped
			// against the base size as it was before the change.
			var rotatedCropSize = MiplFlipRotateHelper.GetFlipRotateSize(actualCrop.CropSize, newOrientation);
			var rotatedBaseSizeDiffOrientation =
				FlipRotateHelper.GetSizeBeforeFlipRotate(baseImageWithNewOrientation, newOrientation);

			var newCropCenter = MiplFlipRotateHelper
				.GetVisualPoint(actualCrop.CropCenter, rotatedBaseSizeDiffOrientation, newOrientation);

			// The crop angle is carried over unchanged.
			CropInstance.SetImageData(baseImageWithNewOrientation, rotatedCropSize,
				actualCrop.CropAngle, newCropCenter);
		}

		#region Events

		/// <summary>
		/// Maps each ratio to the mode of the same name; any other value becomes Unchecked. The
		/// result is combined with the custom sides in the CropRatio setter.
		/// </summary>
		private CropModeEnum GetCropModeChanged(CropRatioEnum cropRatio)
		{
			switch (cropRatio)
			{
				case CropRatioEnum.Unchecked:
					return CropModeEnum.Unchecked;
				case CropRatioEnum.Square:
					return CropModeEnum.Square;
				case CropRatioEnum.Ratio_3_2:
					return CropModeEnum.Ratio_3_2;
				case CropRatioEnum.Ratio_2_3:
					return CropModeEnum.Ratio_2_3;
				case CropRatioEnum.Ratio_4_3:
					return CropModeEnum.Ratio_4_3;
				case CropRatioEnum.Ratio_3_4:
					return CropModeEnum.Ratio_3_4;
				case CropRatioEnum.Ratio_5_4:
					return CropModeEnum.Ratio_5_4;
				case CropRatioEnum.Ratio_4_5:
					return CropModeEnum.Ratio_4_5;
				case CropRatioEnum.Ratio_7_5:
					return CropModeEnum.Ratio_7_5;
				case CropRatioEnum.Ratio_5_7:
					return CropModeEnum.Ratio_5_7;
				case CropRatioEnum.Ratio_16_9:
					return CropModeEnum.Ratio_16_9;
				case CropRatioEnum.Ratio_9_16:
					return CropModeEnum.Ratio_9_16;
				case CropRatioEnum.Ratio_24_36:
					return CropModeEnum.Ratio_24_36;
				case CropRatioEnum.Ratio_36_24:
					return CropModeEnum.Ratio_36_24;
				case CropRatioEnum.Ratio_2_1:
					return CropModeEnum.Ratio_2_1;
				case CropRatioEnum.Ratio_1_2:
					return CropModeEnum.Ratio_1_2;
				case CropRatioEnum.Ratio_3_1:
					return CropModeEnum.Ratio_3_1;
				case CropRatioEnum.Ratio_1_3:
					return CropModeEnum.Ratio_1_3;
				case CropRatioEnum.Ratio_4_1:
					return CropModeEnum.Ratio_4_1;
				case CropRatioEnum.Ratio_1_4:
					return CropModeEnum.Ratio_1_4;
				case CropRatioEnum.Custom:
					return CropModeEnum.Custom;
				default:
					return CropModeEnum.Unchecked;
			}
		}

		private void CropModeChanging(Infrastructure.DataModels.CropMode cropMode)
		{
			// Starts at Unchecked, so a mode that is not listed below sets the control to
			// Unchecked.
			CropRatioEnum value = CropRatioEnum.Unchecked;
			switch (cropMode.Mode)
			{
				case CropModeEnum.Unchecked:
					value = CropRatioEnum.Unchecked;
					break;
				case CropModeEnum.Square:
					value = CropRatioEnum.Square;
					break;
				case CropModeEnum.Ratio_3_2:
					value = CropRatioEnum.Ratio_3_2;
					break;
				case CropModeEnum.Ratio_2_3:
					value = CropRatioEnum.Ratio_2_3;
					break;
				case CropModeEnum.Ratio_4_3:
					value = CropRatioEnum.Ratio_4_3;
					break;
				case CropModeEnum.Ratio_3_4:
					value = CropRatioEnum.Ratio_3_4;
					break;
				case CropModeEnum.Ratio_5_4:
					value = CropRatioEnum.Ratio_5_4;
					break;
				case CropModeEnum.Ratio_4_5:
					value = CropRatioEnum.Ratio_4_5;
					break;
				case CropModeEnum.Ratio_7_5:
					value = CropRatioEnum.Ratio_7_5;
					break;
				case CropModeEnum.Ratio_5_7:
					value = CropRatioEnum.Ratio_5_7;
					break;
				case CropModeEnum.Ratio_16_9:
					value = CropRatioEnum.Ratio_16_9;
					break;
				case CropModeEnum.Ratio_9_16:
					value = CropRatioEnum.Ratio_9_16;
					break;
				case CropModeEnum.Ratio_24_36:
					value = CropRatioEnum.Ratio_24_36;
					break;
				case CropModeEnum.Ratio_36_24:
					value = CropRatioEnum.Ratio_36_24;
					break;
				case CropModeEnum.Ratio_2_1:
					value = CropRatioEnum.Ratio_2_1;
					break;
				case CropModeEnum.Ratio_1_2:
					value = CropRatioEnum.Ratio_1_2;
					break;
				case CropModeEnum.Ratio_3_1:
					value = CropRatioEnum.Ratio_3_1;
					break;
				case CropModeEnum.Ratio_1_3:
					value = CropRatioEnum.Ratio_1_3;
					break;
				case CropModeEnum.Ratio_4_1:
					value = CropRatioEnum.Ratio_4_1;
					break;
				case CropModeEnum.Ratio_1_4:
					value = CropRatioEnum.Ratio_1_4;
					break;
				case CropModeEnum.Custom:
				// Both custom forms become the control's single Custom ratio.
				case CropModeEnum.Ratio_W_H:
					value = CropRatioEnum.Custom;
					break;
			}

			// The control is set directly rather than through CropRatio, so this call sends no
			// CropModeChanged back to the model.
			CropInstance.SetCropRatio(value, cropMode.CustomModeWidth, cropMode.CustomModeHeight);
		}

		private void CropAngleChanging(double angle)
		{
			// While CropAngleIsChanging(true) is in force the angle goes to the processing call;
			// otherwise it is applied with SetImageAngle.
			if (_isAngleChanging)
			{
				CropInstance.SetImageAngleProcessing(angle);
			}
			else
			{
				CropInstance.SetImageAngle(angle);
			}
		}

		private void CropAngleIsChanging(bool isChanging)
		{
			// Stored first, so the next CropAngleChanging picks the matching call; the control is
			// then told that rotation started or ended.
			_isAngleChanging = isChanging;
			CropInstance.SetIsRotating(_isAngleChanging);
		}

		private void CropWidthChanging(int width)
		{
			CropInstance.SetCropPixelWidth(width);
		}

		private void CropHeightChanging(int height)
		{
			CropInstance.SetCropPixelHeight(height);
		}

		private void CropIsGoldenRatioChanged(bool isGoldenRatio)
		{
			// Setting the property hands the flag back to the model when it differs from the
			// stored one; the control is updated afterwards.
			IsGoldenRatio = isGoldenRatio;
			CropInstance.SetGoldenRatio(isGoldenRatio);
		}

        #endregion


        private CropAdjustment GetActualCropAdjustment()
        {
            // Built from this view model's properties, not read from the control.
            return new CropAdjustment
            {
                CropAngle = CropAngle,
                CropCenter = CropCenterInPixel,
                CropSize = new Size(CropWidthInPixel, CropHeightInPixel),
                CropLocation = CropLocationInPixel,
            };
        }

		private void LoadedCommandExecute()
		{
			LoadCropping();
		}

		private async void LoadCropping()
		{
			// Fetched before the CropInstance check; without a control nothing is loaded and the
			// model is never told the control is loaded.
			var iDoc = _model.GetImageDocument();

			if (CropInstance == null)
			{
				return;
			}

			if (iDoc == null)
			{
				// With no document, the composer supplies the image size and crop.
				LoadComposerCropping();
				return;
			}

			var lastImage = _renderManager.GetImageCurrent().Image;

			var crop = iDoc.ImageStorage.CropAdjustment;
			var flipInfo = iDoc.ImageStorage.FlipRotateInfo;

			// A missing flip/rotate record counts as normal orientation.
			var orientation = flipInfo != null ? flipInfo.GetImageOrientation() : ImageOrientationEnum.kMiplImageOrientationNormal;

			if (crop != null)
			{
				// Result waits for the uncropped image. If it is null, the control keeps its
				// current image but still receives the document's crop.
				var imageWithoutCrop = _model.GetImageWithoutCrop().Result;
				if (imageWithoutCrop != null)
				{
					CropInstance.UpdateImage(imageWithoutCrop.Image);
				}

				// Image and crop sizes are turned into the display orientation, and the stored
				// centre is mapped using the unoriented image size.
				CropInstance.SetImageData(MiplFlipRotateHelper.GetFlipRotateSize(iDoc.ImageStorage.ImageInfo.ImageSize, orientation),
					MiplFlipRotateHelper.GetFlipRotateSize(crop.CropSize, orientation), crop.CropAngle,
					MiplFlipRotateHelper.GetVisualPoint(crop.CropCenter, iDoc.ImageStorage.ImageInfo.ImageSize, orientation));
			}
			else
			{
				// Without a saved crop, the control shows the current render at the oriented image
				// size, and Image is bound to that same render.
				Image = lastImage;
				CropInstance.SetImage(lastImage, MiplFlipRotateHelper.GetFlipRotateSize(iDoc.ImageStorage.ImageInfo.ImageSize, orientation));
			}

			// The snapshot is taken after the control has been filled, and only then is the model
			// told loading is done.
			_initialCropAdjustment = GetActualCropAdjustment();
			_model.CropControlLoadedChanged(true);
		}

		/// <summary>
		/// Without a document the image is the composer's: the control gets the image's size and
		/// its own crop, over the current render where there is one.
		/// </summary>
		private void LoadComposerCropping()
		{
			var imageSize = _model.GetImageSize();
			var imageCrop = _model.GetImageCrop();
			// Without a composer crop nothing is loaded and the model is not notified.
			if (imageCrop == null)
			{
				return;
			}

			// Image is null when there is no current render.
			Image = _renderManager.GetImageCurrent()?.Image;
			CropInstance.SetImage(Image, imageSize);
			// Crop data is applied only when IsCropAdjustmentChanged reports a change against the
			// image size; otherwise the control keeps the framing it got from SetImage.
			if (imageCrop.IsCropAdjustmentChanged(imageSize))
			{
				CropInstance.SetImageData(imageSize, imageCrop.CropSize, imageCrop.CropAngle, imageCrop.CropCenter);
			}

			_initialCropAdjustment = GetActualCropAdjustment();
			_model.CropControlLoadedChanged(true);
		}

		private void ResetCrop()
		{
			CropInstance.ResetImageData();
		}

		/// <summary>
		/// The paired ratios stand side by side (3:2 before 2:3), so turning the frame takes the
		/// other one of the pair; a custom ratio swaps its sides.
		/// </summary>
		private void RotateCrop()
		{
			// Only values strictly between Square and Custom are flipped; XOR 1 swaps 2 with 3 and
			// 4 with 5, so each pair must start at an even value. Values outside that range,
			// Square and Custom included, stay as they are.
			var ratio = CropRatio > CropRatioEnum.Square && CropRatio < CropRatioEnum.Custom ? (CropRatioEnum)((int)CropRatio ^ 1) : CropRatio;
			// Custom sides are passed as height then width, which swaps them. The CropRatio
			// property is not updated here, and with no control nothing happens.
			CropInstance?.SetCropRatio(ratio, CustomRatioHeight, CustomRatioWidth);
		}

		private Size GetImagePixelSize(BitmapSource image)
		{
			// Uses pixel dimensions, not the DPI-scaled Width and Height.
			return new Size(image.PixelWidth, image.PixelHeight);
		}

		#endregion

		#region Interface Implementation
		public void OnNavigateTo(IImageDocument document)
		{
			_model.NavigateTo(document);
		}

		public async Task OnNavigateFromAsync()
		{
			// Progress shows while the model crops. Cancellation is swallowed, so progress is
			// still hidden and NavigateFrom still runs; any other exception skips both.
			_model.RaiseShowCropProgress();
			try
			{
				await _model.CropImage();
			}
			catch (OperationCanceledException) {}

			_model.RaiseHideCropProgress();
			_model.NavigateFrom();
		}
		#endregion

		private Point GetSizeViwerPosition()
		{
			// Offsets are relative to the mouse and depend on which handle is dragged and whether
			// the frame is rotating. With the default 123 by 27 viewer, UpRight gives (13.5, 13.5)
			// and DownLeft gives (-136.5, 13.5).
			var pos = new Point();
			if (!IsDragRotating)
			{
				switch (CurrentPosition)
				{
					case PointPositionEnum.UpRight:
						pos = new Point(SizeViewerHeight / 2, SizeViewerHeight / 2);
						break;
					case PointPositionEnum.DownRight:
						pos = new Point(-SizeViewerWidth / 2, SizeViewerHeight / 2);
						break;
					case PointPositionEnum.DownLeft:
						pos = new Point(-SizeViewerWidth - SizeViewerHeight / 2, SizeViewerHeight / 2);
						break;
					case PointPositionEnum.LeftDown:
						pos = new Point(-SizeViewerWidth - SizeViewerHeight / 2, -SizeViewerHeight / 2);
						break;
					case PointPositionEnum.LeftUp:
						pos = new Point(-SizeViewerWidth - SizeViewerHeight / 2, -SizeViewerHeight * 1.5);
						break;
					case PointPositionEnum.UpLeft:
						pos = new Point(-SizeViewerWidth / 2, -SizeViewerHeight * 1.5);
						break;
					case PointPositionEnum.RightUp:
						pos = new Point(SizeViewerHeight / 2, -SizeViewerHeight * 1.5);
						break;
					case PointPositionEnum.RightDown:
						pos = new Point(SizeViewerHeight / 2, -SizeViewerHeight / 2);
						break;
					// None leaves the offset at zero, so the readout would sit on the mouse, but
					// it is collapsed in that case.
					default:
						break;
				}
			}
			else
			{
				// The rotating offsets are different: with 123 by 27, UpRight gives (27, 0) and
				// LeftUp gives (-123, -54).
				switch (CurrentPosition)
				{
					case PointPositionEnum.UpRight:
						pos = new Point(SizeViewerHeight, 0);
						break;
					case PointPositionEnum.DownRight:
						pos = new Point(-SizeViewerWidth / 2 + SizeViewerHeight / 2, 0);
						break;
					case PointPositionEnum.DownLeft:
						pos = new Point(-SizeViewerWidth, 0);
						break;
					case PointPositionEnum.LeftDown:
						pos = new Point(-SizeViewerWidth - SizeViewerHeight / 2, -SizeViewerHeight);
						break;
					case PointPositionEnum.LeftUp:
						pos = new Point(-SizeViewerWidth, -SizeViewerHeight * 2);
						break;
					case PointPositionEnum.UpLeft:
						pos = new Point(-SizeViewerWidth / 2 + SizeViewerHeight / 2, -SizeViewerHeight * 2);
						break;
					case PointPositionEnum.RightUp:
						pos = new Point(SizeViewerHeight, -SizeViewerHeight * 2);
						break;
					case PointPositionEnum.RightDown:
						pos = new Point(SizeViewerHeight, -SizeViewerHeight);
						break;
					default:
						break;
				}
			}
			// Point is a struct, so Offset changes only this local copy and CurrentMousePosition
			// is left unchanged.
			var viewerPos = CurrentMousePosition;
			viewerPos.Offset(pos.X, pos.Y);
			return viewerPos;
		}
	}
}
