/*
 * Holds the choices of an export dialog and turns them into export parameter objects, either one
 * for a single image or one per image in a batch. The constructor builds a
 * ResizeParametersViewModel and a ParametersVisibilityViewModel, loads the option lists, then
 * seeds every selection from ExportParameters.GetParameters using the ExportParameters held by
 * CommonSettings.Instance. Several setters write into the shared _exportParameters object or
 * forward to the two child view models. Both children and _exportParameters must therefore exist
 * before any selection setter runs, which is why Init creates the children before InitProperties.
 * GetExportParameters snapshots the current selections, and the AsExportParameters overloads
 * adjust that snapshot per image through GetResizeParameters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Common.Core.Interfaces;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.ExportDialog.DataModels;
using Common.Files.Export;
using Common.MVVM;
using Luminar.UI.DataModels;
using Common.ImageProcessing.Primitives;
using Common.Settings;
using System.Linq;

namespace Luminar.UI.ViewModels.Dialogs;

public class ParametersViewModel : ObservableItem
{
    /// <summary>
    /// Decides in SetExportParameters and the single-image AsExportParameters whether the saved
    /// resize choice is restored and the size is recomputed per image (ExportLuminar), or whether
    /// the resize type is forced to Actual.
    /// </summary>
    private readonly ExportParametersType _exportParametersType;

    private ResizeParametersViewModel _resizeParameters;
    private ParametersVisibilityViewModel _parametersVisibility;

    private ObservableCollection<KeyValuePair<FileFormats, string>> _formats;
    private ObservableCollection<KeyValuePair<ResizeTypes, string>> _resizeTypes;
    private ObservableCollection<KeyValuePair<ColorSpaces, string>> _colorSpaces;
    private ObservableCollection<KeyValuePair<SharpenTypes, string>> _sharpenTypes;
    private ObservableCollection<KeyValuePair<ColorDepths, string>> _colorDepths;
    private ObservableCollection<KeyValuePair<CompressionTypes, string>> _compressionTypes;
    private ObservableCollection<KeyValuePair<ResolutionUnits, string>> _resolutionUnits;

    private FileFormats _selectedFormat;
    private ResizeTypes _selectedResizeType;
    private ColorSpaces _selectedColorSpace;
    private ColorDepths _selectedColorDepth;
    private SharpenTypes _selectedSharpenType;
    private CompressionTypes _selectedCompressionType;
    private ResolutionUnits _selectedResolutionUnit;

    private double _quality;
    private int _resolution;
    private bool _isSaveTransparency;

    /// <summary>
    /// The object behind FilePath, FileName, FileLocationPath, SelectedFormat and
    /// IsSaveTransparency. SetExportParameters, the ExportParameters setter and the single-image
    /// AsExportParameters replace it, and after that those properties read and write the new
    /// object.
    /// </summary>
    private ExportParameters _exportParameters;

    public ParametersViewModel(
        ExportParametersType exportParametersType,
        int originalWidth = 0,
        int originalHeight = 0,
        bool isMultiExport = false)
    {
        _exportParametersType = exportParametersType;
        Init(originalWidth, originalHeight, isMultiExport);
    }

    #region Properties

    public ExportParameters ExportParameters
    {
        get => _exportParameters;
        set => SetProperty(ref _exportParameters, value);
    }

    public ResizeParametersViewModel ResizeParameters
    {
        get => _resizeParameters;
        set => SetProperty(ref _resizeParameters, value);
    }

    public ParametersVisibilityViewModel ParametersVisibility
    {
        get => _parametersVisibility;
        set => SetProperty(ref _parametersVisibility, value);
    }

    /// <summary>
    /// Gets or sets export file full path.
    /// </summary>
    public string FilePath
    {
        get => _exportParameters.ExportFilePath;
        set
        {
            // There is no equality check, so every assignment raises a change. The value is kept
            // only in _exportParameters, not in a field of this class, and the same holds for
            // FileName and FileLocationPath.
            _exportParameters.ExportFilePath = value;
            RaisePropertyChanged(nameof(FilePath));
        }
    }

    /// <summary>
    /// Gets or sets filename without extension.
    /// </summary>
    public string FileName
    {
        get => _exportParameters.ExportFileName;
        set
        {
            _exportParameters.ExportFileName = value;
            RaisePropertyChanged(nameof(FileName));
        }
    }

    /// <summary>
    /// Gets or sets file save path.
    /// </summary>
    public string FileLocationPath
    {
        get => _exportParameters.ExportFileDirectoryPath;
        set
        {
            _exportParameters.ExportFileDirectoryPath = value;
            RaisePropertyChanged(nameof(FileLocationPath));
        }
    }

    public ObservableCollection<KeyValuePair<FileFormats, string>> Formats
    {
        get => _formats;
        set => SetProperty(ref _formats, value);
    }

    public FileFormats SelectedFormat
    {
        get => _selectedFormat;
        set
        {
            _selectedFormat = value;
            // The format is written into _exportParameters and the visibility flags are recomputed
            // before any change is raised.
            _exportParameters.FileFormat = _selectedFormat;
            _parametersVisibility.SetFormat(_selectedFormat);

            RaisePropertyChanged(nameof(SelectedFormat));
            // FilePath and FileName read from _exportParameters, whose FileFormat just changed, so
            // they are announced again here.
            RaisePropertyChanged(nameof(FilePath));
            RaisePropertyChanged(nameof(FileName));
        }
    }

    public SharpenTypes SelectedSharpenType
    {
        get => _selectedSharpenType;
        set => SetProperty(ref _selectedSharpenType, value);
    }

    public ObservableCollection<KeyValuePair<ResizeTypes, string>> ResizeTypes
    {
        get => _resizeTypes;
        set => SetProperty(ref _resizeTypes, value);
    }

    public ResizeTypes SelectedResizeType
    {
        get => _selectedResizeType;
        set
        {
            _selectedResizeType = value;
            // Passing the type on also resets the child's size. Long and Short set EdgeSize to the
            // original's longer or shorter side, while Dimensions and Actual restore the original
            // width and height.
            _resizeParameters.SetResize(_selectedResizeType);
            RaisePropertyChanged(nameof(SelectedResizeType));
        }
    }

    public ObservableCollection<KeyValuePair<SharpenTypes, string>> SharpenTypes
    {
        get => _sharpenTypes;
        set => SetProperty(ref _sharpenTypes, value);
    }

    public ObservableCollection<KeyValuePair<ColorSpaces, string>> ColorSpaces
    {
        get => _colorSpaces;
        set => SetProperty(ref _colorSpaces, value);
    }

    public ColorSpaces SelectedColorSpace
    {
        get => _selectedColorSpace;
        set => SetProperty(ref _selectedColorSpace, value);
    }

    public ObservableCollection<KeyValuePair<ColorDepths, string>> ColorDepths
    {
        get => _colorDepths;
        set => SetProperty(ref _colorDepths, value);
    }

    public ColorDepths SelectedColorDepth
    {
        get => _selectedColorDepth;
        set => SetProperty(ref _selectedColorDepth, value);
    }

    public ObservableCollection<KeyValuePair<CompressionTypes, string>> CompressionTypes
    {
        get => _compressionTypes;
        set => SetProperty(ref _compressionTypes, value);
    }

    public CompressionTypes SelectedCompressionType
    {
        get => _selectedCompressionType;
        set => SetProperty(ref _selectedCompressionType, value);
    }

    public ObservableCollection<KeyValuePair<ResolutionUnits, string>> ResolutionUnits
    {
        get => _resolutionUnits;
        set => SetProperty(ref _resolutionUnits, value);
    }

    public ResolutionUnits SelectedResolutionUnit
    {
        get => _selectedResolutionUnit;
        set => SetProperty(ref _selectedResolutionUnit, value);
    }

    public double Quality
    {
        get => _quality;
        set => SetProperty(ref _quality, value);
    }

    public int Resolution
    {
        get => _resolution;
        set
        {
            // Clamped before storing, so 0 becomes 1 and 25000 becomes 10000.
            ValidateResolutionValue(ref value);
            SetProperty(ref _resolution, value);
        }
    }

    public bool IsSaveTransparency
    {
        get => _isSaveTransparency;
        set
        {
            // Like SelectedFormat, this setter also writes into _exportParameters, so the shared
            // object follows the value.
            _exportParameters.IsSaveTransparency = value;
            SetProperty(ref _isSaveTransparency, value);
        }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Builds one FileExportParameters per provider, in provider order, and an empty sequence
    /// yields an empty list. Each entry starts from its own GetExportParameters snapshot, so no two
    /// entries share an ExportParameters instance, and _exportParameters itself is left untouched.
    /// </summary>
    public List<FileExportParameters> AsExportParameters(IEnumerable<IExportInformationProvider> infoProviders)
    {
        var exportParams = new List<FileExportParameters>();

        foreach (var provider in infoProviders)
        {
            ExportParameters parameters = GetExportParameters();
            parameters.FilePathOriginalMiddle = provider.OriginalImagePath;
            // Only the provider's file name is kept, without its extension, while the directory
            // comes from this dialog for every image.
            parameters.ExportFileName = System.IO.Path.GetFileNameWithoutExtension(provider.ExportFileName);
            parameters.ExportFileDirectoryPath = FileLocationPath;
            parameters.Rating = provider.Rating;

            // Width and Height are recomputed against this image's own original size, so one
            // dialog setting gives each image its own proportions.
            ResizeParametersViewModel resizeParams = GetResizeParameters(provider);
            parameters.Width = resizeParams.Width;
            parameters.Height = resizeParams.Height;

            var export = new FileExportParameters(provider, parameters);
            exportParams.Add(export);
        }

        return exportParams;
    }

    /// <summary>
    /// Replaces _exportParameters with a fresh snapshot, so FilePath and the other pass-through
    /// properties read the new object afterwards. No change notification is raised for the
    /// replacement.
    /// </summary>
    public ExportParameters AsExportParameters(IExportInformationProvider infoProvider)
    {
        _exportParameters = GetExportParameters();

        _exportParameters.Rating = infoProvider.Rating;

        // Only ExportLuminar recomputes the size for this image; other types keep the dialog's own
        // Width and Height from the snapshot.
        if (_exportParametersType == ExportParametersType.ExportLuminar)
        {
            ResizeParametersViewModel resizeParams = GetResizeParameters(infoProvider);
            _exportParameters.Width = resizeParams.Width;
            _exportParameters.Height = resizeParams.Height;
        }

        return _exportParameters;
    }

    /// <summary>
    /// Copies the current selections into a new ExportParameters. If _resizeParameters is null,
    /// width, height and edge all come out as 0.
    /// </summary>
    public ExportParameters GetExportParameters()
    {
        int width = _resizeParameters?.Width ?? 0;
        int height = _resizeParameters?.Height ?? 0;
        // ResizeEdge is EdgeSize for Long and Short and otherwise the larger of Width and Height.
        // For example, Dimensions at 4000x3000 stores 4000, which ApplyPreviousResizeParameters
        // later puts back on the longer side.
        int edge = _selectedResizeType is Common.Infrastructure.DataModels.Export.Enums.ResizeTypes.Long
                    or Common.Infrastructure.DataModels.Export.Enums.ResizeTypes.Short
                    ? _resizeParameters?.EdgeSize ?? 0
                    : Math.Max(width, height);

        return new ExportParameters
        {
            ExportFileDirectoryPath = FileLocationPath,
            ExportFileName = FileName,
            FileFormat = SelectedFormat,
            ColorDepth = SelectedColorDepth,
            ColorSpace = SelectedColorSpace,
            CompressionType = SelectedCompressionType,
            Quality = _quality,
            ResolutionUnit = SelectedResolutionUnit,
            Resolution = Resolution,
            IsSaveTransparency = _isSaveTransparency,
            ResizeType = SelectedResizeType,
            ResizeEdge = edge,
            Width = width,
            Height = height,
            SharpenType = SelectedSharpenType,
        };
    }

    public void SetOriginalFileName(string path)
    {
        // Passes the path to _exportParameters.SetFileName and announces only FilePath; FileName
        // and FileLocationPath are not announced again.
        _exportParameters.SetFileName(path);
        RaisePropertyChanged(nameof(FilePath));
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Adjusts the caller's value in place through ref so that it stays within 1 to 10000
    /// inclusive.
    /// </summary>
    private static void ValidateResolutionValue(ref int resolution)
    {
        const int minResolution = 1;
        const int maxResolution = 10000;

        if (resolution < minResolution)
            resolution = minResolution;
        if (resolution > maxResolution)
            resolution = maxResolution;
    }

    private void Init(int originalWidth, int originalHeight, bool isMultiExport)
    {
        _resizeParameters = new ResizeParametersViewModel(originalWidth, originalHeight, isMultiExport);
        _parametersVisibility = new ParametersVisibilityViewModel();
        // Controls meant for a single image are hidden in batch mode. SetFormat never touches this
        // flag, so it keeps the value set here.
        _parametersVisibility.IsSingleImageParametersVisible = !isMultiExport;
        InitProperties();
    }

    private void InitProperties()
    {
        // The option lists are assigned before SetExportParameters picks the selected value for
        // each of them.
        Formats = DataModelsToObservables.GetFileFormats();

        ResizeTypes = DataModelsToObservables.GetResizeTypes();
        for (int i = 0; i < ResizeTypes.Count; i++)
        {
            KeyValuePair<ResizeTypes, string> resizeType = ResizeTypes[i];
            ResizeTypes[i] = new KeyValuePair<ResizeTypes, string>(
                resizeType.Key, 
                resizeType.Value);
        }

        ColorSpaces = DataModelsToObservables.GetColorSpaces();
        for (int i = 0; i < ColorSpaces.Count; i++)
        {
            KeyValuePair<ColorSpaces, string> colorSpace = ColorSpaces[i];
            ColorSpaces[i] = new KeyValuePair<ColorSpaces, string>(
                colorSpace.Key, 
                colorSpace.Value);
        }

        ColorDepths = DataModelsToObservables.GetColorDepths();
        for (int i = 0; i < ColorDepths.Count; i++)
        {
            KeyValuePair<ColorDepths, string> colorDepth = ColorDepths[i];
            ColorDepths[i] = new KeyValuePair<ColorDepths, string>(
                colorDepth.Key, 
                colorDepth.Value);
        }

        CompressionTypes = DataModelsToObservables.GetCompressionTypes();
        for (int i = 0; i < CompressionTypes.Count; i++)
        {
            KeyValuePair<CompressionTypes, string> compressionType = CompressionTypes[i];
            CompressionTypes[i] = new KeyValuePair<CompressionTypes, string>(
                compressionType.Key, 
                compressionType.Value);
        }

        ResolutionUnits = DataModelsToObservables.GetResolutionUnits();
        for (int i = 0; i < ResolutionUnits.Count; i++)
        {
            KeyValuePair<ResolutionUnits, string> resolutionUnit = ResolutionUnits[i];
            ResolutionUnits[i] = new KeyValuePair<ResolutionUnits, string>(
                resolutionUnit.Key, 
                resolutionUnit.Value);
        }

        SharpenTypes = DataModelsToObservables.GetSharpenTypes();
        for (int i = 0; i < SharpenTypes.Count; i++)
        {
            KeyValuePair<SharpenTypes, string> sharpenType = SharpenTypes[i];
            SharpenTypes[i] = new KeyValuePair<SharpenTypes, string>(
                sharpenType.Key, 
                sharpenType.Value);
        }

        SetExportParameters();
    }

    /// <summary>
    /// Builds a separate resize model sized to this provider's original image and applies the
    /// dialog's resize choice to it. For Actual, or any type not matched below, SetResize is not
    /// called and the model keeps the image's original size.
    /// </summary>
    private ResizeParametersViewModel GetResizeParameters(IExportInformationProvider provider)
    {
        var resizeParams = new ResizeParametersViewModel(
            provider.OriginalImageWidth, provider.OriginalImageHeight, false);

        switch (_selectedResizeType)
        {
            case Common.Infrastructure.DataModels.Export.Enums.ResizeTypes.Long:
            case Common.Infrastructure.DataModels.Export.Enums.ResizeTypes.Short:
                // SetResize must come first, because it sets the resize type that the EdgeSize
                // recalculation uses to choose width or height. For example, Long on a 6000x4000
                // image with EdgeSize 3000 gives 3000x2000.
                resizeParams.SetResize(_selectedResizeType);
                resizeParams.EdgeSize = _resizeParameters.EdgeSize;
                break;
            case Common.Infrastructure.DataModels.Export.Enums.ResizeTypes.Dimensions:
                resizeParams.SetResize(_selectedResizeType);
                // The dialog's longer side goes onto this image's longer side: width for landscape
                // or square images, height for portrait ones. The setter then derives the other
                // side from the image's ratio, so a dialog at 2000x1500 and a 3000x4000 image give
                // Height 2000 and Width 1500.
                int maxEdgeSize = Math.Max(_resizeParameters.Width, _resizeParameters.Height);
                if (provider.OriginalImageWidth >= provider.OriginalImageHeight)
                    resizeParams.Width = maxEdgeSize;
                else
                    resizeParams.Height = maxEdgeSize;
                break;
        }
        return resizeParams;
    }

    private void SetExportParameters()
    {
        // _exportParameters must be assigned first, because the SelectedFormat and
        // IsSaveTransparency setters below write into it.
        _exportParameters = ExportParameters.GetParameters(
            _exportParametersType,
            CommonSettings.Instance.ExportParameters,
            new IntSize(_resizeParameters.Width, _resizeParameters.Height));

        if (_exportParametersType is ExportParametersType.ExportLuminar)
        {
            ApplyPreviousResizeParameters();
        }
        else
        {
            // Other export types always start at the original size, whatever resize choice was
            // saved.
            SelectedResizeType = Common.Infrastructure.DataModels.Export.Enums.ResizeTypes.Actual;
        }

        // Each assignment goes through the public setter, so SelectedFormat also updates the
        // visibility flags and Resolution is clamped.
        SelectedFormat = _exportParameters.FileFormat;
        SelectedColorSpace = _exportParameters.ColorSpace;
        SelectedColorDepth = _exportParameters.ColorDepth;
        SelectedCompressionType = _exportParameters.CompressionType;
        Resolution = _exportParameters.Resolution;
        IsSaveTransparency = _exportParameters.IsSaveTransparency;
        SelectedResolutionUnit = _exportParameters.ResolutionUnit;
        SelectedSharpenType = _exportParameters.SharpenType;
        Quality = _exportParameters.Quality;
    }

    private void ApplyPreviousResizeParameters()
    {
        // Setting the saved type first resets the resize model through SetResize; the saved edge
        // length is applied afterwards.
        SelectedResizeType = _exportParameters.ResizeType;
        if (_exportParameters.ResizeType is Common.Infrastructure.DataModels.Export.Enums.ResizeTypes.Dimensions)
        {
            // ResizeEdge was saved as the larger side, so it goes to width for landscape images
            // and to height otherwise, squares included. A ResizeEdge of 0 is ignored by the Width
            // and Height setters, which leaves the original size.
            if (_resizeParameters.Width > _resizeParameters.Height)
                ResizeParameters.Width = _exportParameters.ResizeEdge;
            else
                ResizeParameters.Height = _exportParameters.ResizeEdge;
        }
        else if (ShouldApplyEdgeResize())
        {
            // With no positive edge, the edge chosen by SetResize stays: the original's longer or
            // shorter side.
            ResizeParameters.EdgeSize = _exportParameters.ResizeEdge;
        }
    }

    private bool ShouldApplyEdgeResize()
    {
        // The pattern groups as ResizeEdge > 0 && (Long or Short), so this is true only for a
        // positive saved edge with one of those two types.
        return _exportParameters.ResizeEdge > 0 &&
            _exportParameters.ResizeType is Common.Infrastructure.DataModels.Export.Enums.ResizeTypes.Long
                or Common.Infrastructure.DataModels.Export.Enums.ResizeTypes.Short;
    }

    #endregion
}
