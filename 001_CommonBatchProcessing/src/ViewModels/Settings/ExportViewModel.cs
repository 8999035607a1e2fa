namespace Common.BatchProcessing.ViewModels.Settings
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using DataModels;

    using Files.Export;

    using Infrastructure.DataModels.Export.Enums;
    using MVVM;
    using Localizer.Helpers;

    /// <summary>
    /// ExportViewModel
    /// </summary>
    /// <seealso cref="Common.MVVM.ObservableItem" />
    public class ExportViewModel : ObservableItem
    {
        #region Fields

        private ExportSettings _settings;

        private ObservableCollection<KeyValuePair<FileFormats, string>> _formats;
        private ObservableCollection<KeyValuePair<ColorSpaces, string>> _colorSpaces;
        private ObservableCollection<KeyValuePair<ColorDepths, string>> _colorDepths;
        private ObservableCollection<KeyValuePair<CompressionTypes, string>> _compressionTypes;

        private bool _isQualityVisible;
        private bool _isColorDepthVisible;
        private bool _isCompressionVisible;

        private readonly FileFormats _selectedFormat;
        private readonly ColorSpaces _selectedColorSpace;
        private readonly ColorDepths _selectedColorDepth;
        private readonly CompressionTypes _selectedCompressionType;
        private readonly double _quality;

        #endregion Fields

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportViewModel"/> class.
        /// </summary>
        public ExportViewModel() => Init();
       
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the format.
        /// </summary>
        /// <value>
        /// The format.
        /// </value>
        public ObservableCollection<KeyValuePair<FileFormats, string>> Formats
        {
            get => _formats;
            set
            {
                _formats = value;

                RaisePropertyChanged(() => Formats);
            }
        }

        /// <summary>
        /// Gets or sets the selected format.
        /// </summary>
        /// <value>
        /// The selected format.
        /// </value>
        public FileFormats SelectedFormat
        {
            get => _settings.FileFormat;
            // A format change also recomputes which of the quality, depth and compression controls
            // are shown.
            set
            {
                _settings.FileFormat = value;
                SetFormat(_settings.FileFormat);

                RaisePropertyChanged(() => SelectedFormat);
            }
        }

        /// <summary>
        /// Gets or sets the color spaces.
        /// </summary>
        /// <value>
        /// The color spaces.
        /// </value>
        public ObservableCollection<KeyValuePair<ColorSpaces, string>> ColorSpaces
        {
            get => _colorSpaces;
            set
            {
                _colorSpaces = value;
                
                RaisePropertyChanged(() => ColorSpaces);
            }
        }

        /// <summary>
        /// Gets or sets the selected color space.
        /// </summary>
        /// <value>
        /// The selected color space.
        /// </value>
        public ColorSpaces SelectedColorSpace
        {
            get => _settings.ColorSpace;
            set
            {
                _settings.ColorSpace = value;

                RaisePropertyChanged(() => SelectedColorSpace);
            }
        }

        /// <summary>
        /// Gets or sets the color depths.
        /// </summary>
        /// <value>
        /// The color depths.
        /// </value>
        public ObservableCollection<KeyValuePair<ColorDepths, string>> ColorDepths
        {
            get => _colorDepths;
            set
            {
                _colorDepths = value;

                RaisePropertyChanged(() => ColorDepths);
            }
        }

        /// <summary>
        /// Gets or sets the color of the selected.
        /// </summary>
        /// <value>
        /// The color of the selected.
        /// </value>
        public ColorDepths SelectedColorDepth
        {
            get => _settings.ColorDepth;
            set
            {
                _settings.ColorDepth = value;

                RaisePropertyChanged(() => SelectedColorDepth);
            }
        }

        /// <summary>
        /// Gets or sets the compression types.
        /// </summary>
        /// <value>
        /// The compression types.
        /// </value>
        public ObservableCollection<KeyValuePair<CompressionTypes, string>> CompressionTypes
        {
            get => _compressionTypes;
            set
            {
                _compressionTypes = value;

                RaisePropertyChanged(() => CompressionTypes);
            }
        }

        /// <summary>
        /// Gets or sets the type of the selected compression.
        /// </summary>
        /// <value>
        /// The type of the selected compression.
        /// </value>
        public CompressionTypes SelectedCompressionType
        {
            get => _settings.CompressionType;
            set
            {
                _settings.CompressionType = value;

                RaisePropertyChanged(() => SelectedCompressionType);
            }
        }

        /// <summary>
        /// Gets or sets the quality.
        /// </summary>
        /// <value>
        /// The quality.
        /// </value>
        public int Quality
        {
            // The stored quality is truncated to an int for binding; a fractional value loses its
            // fraction here.
            get => (int)_settings.Quality;
            set
            {
                _settings.Quality = value;

                RaisePropertyChanged(() => Quality);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is quality visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is quality visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsQualityVisible
        {
            get => _isQualityVisible;
            set
            {
                // Change notice is raised only on a real change, since SetFormat assigns all three
                // flags every time.
                if (_isQualityVisible != value)
                {
                    _isQualityVisible = value;

                    RaisePropertyChanged(() => IsQualityVisible);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is color depth visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is color depth visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsColorDepthVisible
        {
            get => _isColorDepthVisible;
            set
            {
                if (_isColorDepthVisible != value)
                {
                    _isColorDepthVisible = value;

                    RaisePropertyChanged(() => IsColorDepthVisible);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is compression visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is compression visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsCompressionVisible
        {
            get => _isCompressionVisible;
            set
            {
                if (_isCompressionVisible != value)
                {
                    _isCompressionVisible = value;

                    RaisePropertyChanged(() => IsCompressionVisible);
                }
            }
        }

        #endregion Properties

        #region Methods
        /// <summary>
        /// Initializes the specified settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        public ExportViewModel Init(ExportSettings settings)
        {
            // This keeps a reference to the passed settings object rather than a copy, so edits
            // here change that object in place.
            _settings = settings;

            // Visibility is set from the incoming format before the notices below, so the views
            // bind to controls that already show or hide correctly.
            SetFormat(_settings.FileFormat);

            // All selections are re-raised because the whole settings object was swapped, and
            // bindings would otherwise keep the old values.
            RaisePropertyChanged(() => SelectedColorDepth);
            RaisePropertyChanged(() => SelectedColorSpace);
            RaisePropertyChanged(() => SelectedCompressionType);
            RaisePropertyChanged(() => SelectedFormat);
            RaisePropertyChanged(() => Quality);
        
            return this;
        }

        /// <summary>
        /// Sets the format.
        /// </summary>
        /// <param name="fileFormat">The file format.</param>
        public void SetFormat(FileFormats fileFormat)
        {
            // JPEG and JPS show only quality, TIFF shows depth and compression, and PNG and all
            // other formats show none of them.
            switch (fileFormat)
            {
                case FileFormats.JPEG:
                case FileFormats.JPS:
                    SetValues(true, false, false);
                    break;
                case FileFormats.PNG:
                    SetValues(false, false, false);
                    break;
                case FileFormats.TIFF:
                    SetValues(false, true, true);
                    break;
                default:
                    SetValues(false, false, false);
                    break;
            }
        }

        private void Init()
        {
            // The list items are replaced one at a time with translated labels while the enum keys
            // stay as they are.
            ColorSpaces = DataModelsToObservables.GetColorSpaces();
            for (int i = 0; i < ColorSpaces.Count; i++) 
            { 
                KeyValuePair<ColorSpaces, string> pair = ColorSpaces[i];
                ColorSpaces[ i ] = new KeyValuePair<ColorSpaces, string>(pair.Key, TranslatorExtension.Translate(pair.Value));
            }

            ColorDepths = DataModelsToObservables.GetColorDepths();
            for (int i = 0; i < ColorDepths.Count; i++)
            {
                KeyValuePair<ColorDepths, string> pair = ColorDepths[ i ];
                ColorDepths[ i ] = new KeyValuePair<ColorDepths, string>(pair.Key, TranslatorExtension.Translate(pair.Value));
            }

            CompressionTypes = DataModelsToObservables.GetCompressionTypes();
            for (int i = 0; i < CompressionTypes.Count; i++) 
            { 
                KeyValuePair<CompressionTypes, string> pair = CompressionTypes[ i ];
                CompressionTypes[ i ] = new KeyValuePair<CompressionTypes, string>(pair.Key, TranslatorExtension.Translate(pair.Value));
            }

            // Format names are not run through the translator, unlike the other three lists.
            Formats = DataModelsToObservables.GetFileFormats();
        }

        private void SetValues(bool isQualityVisible, bool isColorDepthVisible, bool isCompressionVisible)
        {
            IsQualityVisible = isQualityVisible;
            IsColorDepthVisible = isColorDepthVisible;
            IsCompressionVisible = isCompressionVisible;
        }
        #endregion Methods
    }
}
