/*
 * Shows file and EXIF details for the image currently selected in the library. An InfoModel built
 * from the event aggregator reports image changes, and each change refills every display property
 * from the new image model, or from null when nothing is selected. The fill sets the IsEmpty flags
 * first, and the string builders then read those flags to print a dash instead of a value. In
 * plugin mode the file name comes from the plugin manager rather than from the image.
 */
using Common.Core.Helpers;
using Common.Infrastructure.Helpers;
using Common.Infrastructure.Interfaces.Plugin;
using Common.MVVM;
using Luminar.DAM.Core.Enums;
using Luminar.Core.Helpers;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Models;
using Luminar5.UI.Models.RightPanel;
using Prism.Events;
using System;
using TranslatorExtension = Common.Localizer.Helpers.TranslatorExtension;


namespace Luminar5.UI.ViewModels.RightPanel.Library
{
    public class ExifInfoViewModel : ObservableItem
    {
        private InfoModel _infoModel;
        private WhiteBalanceIconTypeEnum _whiteBalanceIconType;

        private string _fileName;
        private string _fileDate;
        private string _fileDimensions;
        private string _fileSize;

        private string _cameraFullName;
        private string _lensFullName;
        private string _iso;
        private string _aperture;
        private string _exposureValue;
        private string _focalLength;
        private string _shutterSpeed;
        private int _lightSource;
        private int _meteringMode;
        private bool _isoIsEmpty;
        private bool _apertureIsEmpty;
        private bool _exposureValueIsEmpty;
        private bool _focalLengthIsEmpty;
        private bool _shutterSpeedIsEmpty;
        private bool _isRaw;

        private readonly IPluginManager _pluginManager;
        private IDAMImageModel _selectedImage;

        public WhiteBalanceIconTypeEnum WhiteBalanceIconType { get => _whiteBalanceIconType; private set => SetProperty(ref _whiteBalanceIconType, value); }
        public string FileName { get => _fileName; private set => SetProperty(ref _fileName, value); }
        public string FileDate { get => _fileDate; private set => SetProperty(ref _fileDate, value); }
        public string FileDimensions { get => _fileDimensions; private set => SetProperty(ref _fileDimensions, value); }
        public string FileSize { get => _fileSize; private set => SetProperty(ref _fileSize, value); }

        public string CameraFullName { get => _cameraFullName; private set => SetProperty(ref _cameraFullName, value); }
        public string LensFullName { get => _lensFullName; private set => SetProperty(ref _lensFullName, value); }
        public string ISO { get => _iso; private set => SetProperty(ref _iso, value); }
        public string Aperture { get => _aperture; private set => SetProperty(ref _aperture, value); }
        public string ExposureValue { get => _exposureValue; private set => SetProperty(ref _exposureValue, value); }
        public string FocalLength { get => _focalLength; private set => SetProperty(ref _focalLength, value); }
        public string ShutterSpeed { get => _shutterSpeed; private set => SetProperty(ref _shutterSpeed, value); }
        public int LightSource { get => _lightSource; private set => SetProperty(ref _lightSource, value); }
        public int MeteringMode { get => _meteringMode; private set => SetProperty(ref _meteringMode, value); }

        public bool ISOIsEmpty { get => _isoIsEmpty; set => SetProperty(ref _isoIsEmpty, value); }
        public bool ApertureIsEmpty { get => _apertureIsEmpty; set => SetProperty(ref _apertureIsEmpty, value); }
        public bool ExposureValueIsEmpty { get => _exposureValueIsEmpty; set => SetProperty(ref _exposureValueIsEmpty, value); }
        public bool FocalLengthIsEmpty { get => _focalLengthIsEmpty; set => SetProperty(ref _focalLengthIsEmpty, value); }
        public bool ShutterSpeedIsEmpty { get => _shutterSpeedIsEmpty; set => SetProperty(ref _shutterSpeedIsEmpty, value); }
        public bool IsRaw { get => _isRaw; set => SetProperty(ref _isRaw, value); }

        public IDAMImageModel SelectedImage { get => _selectedImage; private set => SetProperty(ref _selectedImage, value); }

        /// <summary>
        /// Translated once at construction and shown when no camera or lens name can be built.
        /// </summary>
        private readonly string _noCameraInfoText = TranslatorExtension.Translate("Camera: No Data");
        private readonly string _noLensInfoText = TranslatorExtension.Translate("Lens: No Data");

        public ExifInfoViewModel(IEventAggregator eventAggregator, IPluginManager pluginManager)
        {
            _pluginManager = pluginManager;
            Init(eventAggregator);
        }

        private void Init(IEventAggregator eventAggregator)
        {
            _infoModel = new InfoModel(eventAggregator);
            _infoModel.CurrentImageChanged += OnCurrentImageChanged;
            // SelectedImage is still null at this point, so the panel starts in its no-image
            // state, for example "No Image Selected" and "0 x 0px".
            FillImageInfoProperties(SelectedImage);
        }

        private void OnCurrentImageChanged(IDAMImageModel imageModel)
        {
            FillImageInfoProperties(imageModel);
        }

        private void FillImageInfoProperties(IDAMImageModel imageModel)
        {
            SelectedImage = imageModel;

            // Must run before the AsString calls below, which choose between a value and a dash
            // from these flags.
            SetIsAttributesEmpty(imageModel);
            FileName = GetFileName(imageModel);

            // Day, abbreviated month name, four-digit year and 24-hour time.
            FileDate = imageModel?.ImageAttributesModel.GetImageDateTime("dd MMM yyyy, HH:mm:ss");
            // An image 6000 wide and 4000 high gives "6000 x 4000px"; with no image both sides
            // fall back to 0.
            FileDimensions = $"{imageModel?.Width ?? 0} x {imageModel?.Height ?? 0}px";
            FileSize = FileSizeHelper.ToString(imageModel?.Size ?? 0);

            string cameraMaker = imageModel?.ImageAttributesModel.CameraName.Trim();
            string cameraModel = imageModel?.ImageAttributesModel.CameraModel.Trim();
            var cameraFullName = ExifHelper.GetFullName(cameraMaker, cameraModel);
            // Falls back to the translated no-camera text when the helper returns null or empty.
            CameraFullName = GetNotEmptyInfo(cameraFullName, _noCameraInfoText);

            string lensFullName = GetFullLensName(imageModel);
            LensFullName = GetNotEmptyInfo(lensFullName, _noLensInfoText);

            ISO = GetISOAsString(imageModel);
            Aperture = GetApertureAsString(imageModel);
            ExposureValue = GetExposureValueAsString(imageModel);
            FocalLength = GetFocalLengthAsString(imageModel);
            ShutterSpeed = GetShutterSpeedAsString(imageModel);
            LightSource = imageModel?.ImageAttributesModel.WhiteBalance ?? 0;
            MeteringMode = imageModel?.ImageAttributesModel.MeteringMode ?? 0;
            IsRaw = imageModel?.IsRaw ?? false;
            // The stored integer is cast straight to the enum; no image maps to 0.
            WhiteBalanceIconType = (WhiteBalanceIconTypeEnum)(imageModel?.ImageAttributesModel.WhiteBalanceIconType ?? 0);
        }

        private string GetFullLensName(IDAMImageModel imageModel)
        {
            string lensFullName = string.Empty;

            string lensMaker = imageModel?.ImageAttributesModel.LensMaker.Trim();
            string lensModel = imageModel?.ImageAttributesModel.LensPrettyName.Trim();
            lensFullName = ExifHelper.GetFullName(lensMaker, lensModel);

            // Without a maker or a model, the name falls back to the focal-length range, which
            // needs both ends above zero: 24 and 70 give "Lens: 24 - 70 mm", 50 and 50 give "Lens:
            // 50 mm". Otherwise the name stays empty and the caller shows the no-lens text.
            if (string.IsNullOrEmpty(lensFullName))
            {
                var minFocalLength = imageModel?.ImageAttributesModel.MinFocalLength;
                var maxFocalLength = imageModel?.ImageAttributesModel.MaxFocalLength;

                if (minFocalLength > 0 && maxFocalLength > 0)
                {
                    lensFullName = minFocalLength != maxFocalLength ?
                        $"Lens: {minFocalLength} - {maxFocalLength} mm" :
                        $"Lens: {minFocalLength} mm";
                }
            }

            return lensFullName;
        }

        private string GetFileName(IDAMImageModel imageModel)
        {
            // With an image, plugin mode shows the plugin's original image name and normal mode
            // shows the image's own file name.
            return imageModel != null
                ? _pluginManager.IsPluginMode
                    ? _pluginManager.OriginalImageName
                    : imageModel?.GetFileName()
                : TranslatorExtension.Translate("No Image Selected");
        }

        private void SetIsAttributesEmpty(IDAMImageModel imageModel)
        {
            ISOIsEmpty = imageModel?.ImageAttributesModel.ISO <= 0;
            ApertureIsEmpty = imageModel?.ImageAttributesModel.Aperture <= 0;
            // Exposure counts as missing when there is no image, when the value equals the -999
            // marker, or when it is NaN.
            ExposureValueIsEmpty = imageModel == null || imageModel.ImageAttributesModel.ExposureValue == -999f || float.IsNaN(imageModel.ImageAttributesModel.ExposureValue);
            FocalLengthIsEmpty = imageModel?.ImageAttributesModel.FocalLength <= 0;
            ShutterSpeedIsEmpty = imageModel?.ImageAttributesModel.ShutterSpeed <= 0;
        }

        private string GetISOAsString(IDAMImageModel imageModel)
        {
            // An ISO of 200 gives "ISO 200"; a missing value gives "ISO -".
            var iso = ISOIsEmpty ? "-" : $"{imageModel?.ImageAttributesModel.ISO ?? 0f}";
            return "ISO " + iso;
        }

        private string GetApertureAsString(IDAMImageModel imageModel)
        {
            var aperture = imageModel?.ImageAttributesModel.Aperture ?? 0f;
            // The format drops trailing zeros: 2.8 gives "f/2.8" and 4 gives "f/4"; a missing
            // value gives "f -".
            var apertureAsString = !ApertureIsEmpty ? $"/{aperture:0.##}" : " -";
            return "f" + apertureAsString;
        }

        private string GetExposureValueAsString(IDAMImageModel imageModel)
        {
            // Rounded to one decimal, so 0.33 gives "0.3 ev"; a missing value gives "- ev".
            var exposureStr = ExposureValueIsEmpty ? "-" : $"{Math.Round((double)(imageModel?.ImageAttributesModel.ExposureValue ?? 0f), 1)}";
            return exposureStr + " ev";
        }

        private string GetFocalLengthAsString(IDAMImageModel imageModel)
        {
            var focalLength = imageModel?.ImageAttributesModel.FocalLength ?? 0f;
            // 35.50 gives "35.5 mm"; a missing value gives "- mm".
            return (!FocalLengthIsEmpty ? $"{focalLength:0.##}" : "-") + " mm";
        }

        private string GetShutterSpeedAsString(IDAMImageModel imageModel)
        {
            // The fraction text comes from ValueConverterHelper; a missing value prints "- s".
            var shutterSpeed = !ShutterSpeedIsEmpty ? ValueConverterHelper.ConvertDoubleToFractionString((double)(imageModel?.ImageAttributesModel.ShutterSpeed ?? 0f)) : "-";
            return shutterSpeed + " s";
        }

        private static string GetNotEmptyInfo(string info, string defaultText)
        {
            // Null and empty strings both fall back to the default text.
            return !string.IsNullOrEmpty(info) ? info : defaultText;
        }
    }
}
