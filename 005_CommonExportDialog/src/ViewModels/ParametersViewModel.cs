using Common.Core.Interfaces;
using Common.ExportDialog.DataModels;
using Common.Files.Export;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.MVVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Common.ExportDialog.ViewModels
{
  /// <summary>
  /// Holds the export dialog's choices and turns them into export parameters for one image or for
  /// each of several.
  /// </summary>
  public class ParametersViewModel : ObservableItem
  {
    private readonly ExportParameters _exportParameters = new ExportParameters();

    private FileFormats _selectedFormat;
    private ResizeTypes _selectedResizeType;

    /// <summary> Parameters for multiple export, where no single image size is known. </summary>
    public ParametersViewModel() : this(new ResizeParametersViewModel())
    {
    }

    /// <summary> Parameters for export of one image of the given size. </summary>
    public ParametersViewModel(int originalWidth, int originalHeight) : this(new ResizeParametersViewModel(originalWidth, originalHeight))
    {
    }

    private ParametersViewModel(ResizeParametersViewModel resizeParameters)
    {
      // Both are created before the selections, whose setters update them.
      ResizeParameters = resizeParameters;
      ParametersVisibility = new ParametersVisibilityViewModel { IsSingleImageParametersVisible = !resizeParameters.IsMultiExport };

      SelectedFormat = _exportParameters.FileFormat;
      SelectedResizeType = Infrastructure.DataModels.Export.Enums.ResizeTypes.ActualSize;
    }

    #region Properties

    public ResizeParametersViewModel ResizeParameters { get; }

    public ParametersVisibilityViewModel ParametersVisibility { get; }

    public ObservableCollection<KeyValuePair<FileFormats, string>> Formats { get; } = DataModelsToObservables.GetFileFormats();

    public ObservableCollection<KeyValuePair<ResizeTypes, string>> ResizeTypes { get; } = DataModelsToObservables.GetResizeTypes();

    public ObservableCollection<KeyValuePair<ColorSpaces, string>> ColorSpaces { get; } = DataModelsToObservables.GetColorSpaces();

    public ObservableCollection<KeyValuePair<ColorDepths, string>> ColorDepths { get; } = DataModelsToObservables.GetColorDepths();

    public ObservableCollection<KeyValuePair<CompressionTypes, string>> CompressionTypes { get; } = DataModelsToObservables.GetCompressionTypes();

    /// <summary> Full path of the exported file; its extension follows the selected format. </summary>
    public string FilePath => _exportParameters.ExportFilePath;

    /// <summary> File name without extension. </summary>
    public string FileName
    {
      get => _exportParameters.ExportFileName;
      set
      {
        _exportParameters.ExportFileName = value;
        RaisePropertyChanged(() => FileName);
        RaisePropertyChanged(() => FilePath);
      }
    }

    /// <summary> Folder the files are exported to. </summary>
    public string FileLocationPath
    {
      get => _exportParameters.ExportFileDirectoryPath;
      set
      {
        _exportParameters.ExportFileDirectoryPath = value;
        RaisePropertyChanged(() => FileLocationPath);
        RaisePropertyChanged(() => FilePath);
      }
    }

    public FileFormats SelectedFormat
    {
      get => _selectedFormat;
      set
      {
        _selectedFormat = value;
        _exportParameters.FileFormat = value;
        ParametersVisibility.SetFormat(value);
        RaisePropertyChanged(() => SelectedFormat);
        RaisePropertyChanged(() => FilePath);
      }
    }

    public ResizeTypes SelectedResizeType
    {
      get => _selectedResizeType;
      set
      {
        _selectedResizeType = value;
        // Each resize type starts from its own default size: the original, an edge or both sides.
        ResizeParameters.SetResize(value);
        RaisePropertyChanged(() => SelectedResizeType);
      }
    }

    public ColorSpaces SelectedColorSpace
    {
      get => _exportParameters.ColorSpace;
      set
      {
        _exportParameters.ColorSpace = value;
        RaisePropertyChanged(() => SelectedColorSpace);
      }
    }

    public ColorDepths SelectedColorDepth
    {
      get => _exportParameters.ColorDepth;
      set
      {
        _exportParameters.ColorDepth = value;
        RaisePropertyChanged(() => SelectedColorDepth);
      }
    }

    public CompressionTypes SelectedCompressionType
    {
      get => _exportParameters.CompressionType;
      set
      {
        _exportParameters.CompressionType = value;
        RaisePropertyChanged(() => SelectedCompressionType);
      }
    }

    public double Quality
    {
      get => _exportParameters.Quality;
      set
      {
        _exportParameters.Quality = value;
        RaisePropertyChanged(() => Quality);
      }
    }

    public int Resolution
    {
      get => _exportParameters.Resolution;
      set
      {
        _exportParameters.Resolution = value;
        RaisePropertyChanged(() => Resolution);
      }
    }

    #endregion // Properties

    #region Methods

    /// <summary> Takes the exported file's name from the given path. </summary>
    public void SetOriginalFileName(string path)
    {
      _exportParameters.SetFileName(path);
      RaisePropertyChanged(() => FileName);
      RaisePropertyChanged(() => FilePath);
    }

    /// <summary> The dialog's choices at the dialog's size, for export of one image. </summary>
    public ExportParameters AsExportParameters()
    {
      ExportParameters parameters = _exportParameters.Clone();
      parameters.ResizeType = _selectedResizeType;
      parameters.Width = ResizeParameters.Width;
      parameters.Height = ResizeParameters.Height;
      return parameters;
    }

    /// <summary>
    /// The dialog's choices for each image, under the image's own name and in the dialog's folder,
    /// sized from the image's own original size.
    /// </summary>
    public List<FileExportParameters> AsExportParameters(IEnumerable<IExportInformationProvider> infoProviders)
    {
      List<FileExportParameters> exportParameters = new List<FileExportParameters>();

      foreach (IExportInformationProvider provider in infoProviders)
      {
        ResizeParametersViewModel resizeParameters = GetResizeParameters(provider);

        ExportParameters parameters = AsExportParameters();
        parameters.ExportFileName = Path.GetFileNameWithoutExtension(provider.ExportFileName);
        parameters.FilePathOriginalMiddle = provider.OriginalImagePath;
        parameters.Width = resizeParameters.Width;
        parameters.Height = resizeParameters.Height;

        exportParameters.Add(new FileExportParameters(provider, parameters));
      }

      return exportParameters;
    }

    /// <summary>
    /// Applies the selected resize to the image's size: the typed edge for an edge resize, and for
    /// dimensions the larger typed side to the image's longer side.
    /// </summary>
    private ResizeParametersViewModel GetResizeParameters(IExportInformationProvider provider)
    {
      ResizeParametersViewModel resizeParameters = new ResizeParametersViewModel(provider.OriginalImageWidth, provider.OriginalImageHeight);
      resizeParameters.SetResize(_selectedResizeType);

      switch (_selectedResizeType)
      {
        case Infrastructure.DataModels.Export.Enums.ResizeTypes.LongEdge:
        case Infrastructure.DataModels.Export.Enums.ResizeTypes.ShortEdge:
          resizeParameters.EdgeSize = ResizeParameters.EdgeSize;
          break;
        case Infrastructure.DataModels.Export.Enums.ResizeTypes.Dimensions:
          int edge = Math.Max(ResizeParameters.Width, ResizeParameters.Height);
          if (provider.OriginalImageWidth >= provider.OriginalImageHeight)
          {
            resizeParameters.Width = edge;
          }
          else
          {
            resizeParameters.Height = edge;
          }
          break;
      }

      return resizeParameters;
    }

    #endregion // Methods
  }
}
