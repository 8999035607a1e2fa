using Common.Core.Interfaces;
using Common.Files.Export;
using Common.MVVM;
using System;

namespace Common.ExportDialog.DataModels
{
  /// <summary> Defines properties for exporting one file. </summary>
  public class FileExportParameters : ObservableItem
  {
    private IExportInformationProvider _infoProvider;
    private ExportParameters _parameters;

    /// <summary> Provides export information for the image. </summary>
    public IExportInformationProvider InfoProvider
    {
      get => _infoProvider;
      set
      {
        _infoProvider = value;
        RaisePropertyChanged(() => InfoProvider);
      }
    }

    /// <summary> Export parameters for image export. </summary>
    public ExportParameters Parameters
    {
      get => _parameters;
      set
      {
        _parameters = value;
        RaisePropertyChanged(() => Parameters);
      }
    }

    public FileExportParameters(IExportInformationProvider infoProvider, ExportParameters parameters)
    {
      // Both values are required at construction; the property setters do not check for null.
      _infoProvider = infoProvider ?? throw new ArgumentNullException(nameof(infoProvider));
      _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
    }
  }
}
