/*
 * Holds the flags that decide which export option groups the dialog shows. SetFormat sets the
 * quality, TIFF property and resolution flags together from the chosen file format. Colour space,
 * resize and sharpen visibility are instead read from ApplicationHelper permissions on each
 * access. Each stored flag raises PropertyChanged only when its value actually changes.
 */
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.MVVM;

namespace Common.ExportDialog.ViewModels
{
  public class ParametersVisibilityViewModel : ObservableItem
  {
    private bool _isQualityVisible;
    private bool _isPropertiesForTiffFormatVisible;
    private bool _isResolutionVisible;
    private bool _isSingleImageParametersVisible;

    public bool IsQualityVisible
    {
      get => _isQualityVisible;
      set
      {
        if (_isQualityVisible != value)
        {
          _isQualityVisible = value;
          RaisePropertyChanged(() => IsQualityVisible);
        }
      }
    }

    public bool IsPropertiesForTiffFormatVisible
    {
      get => _isPropertiesForTiffFormatVisible;
      set
      {
        if (_isPropertiesForTiffFormatVisible != value)
        {
          _isPropertiesForTiffFormatVisible = value;
          RaisePropertyChanged(() => IsPropertiesForTiffFormatVisible);
        }
      }
    }

    public bool IsResolutionVisible
    {
      get => _isResolutionVisible;
      set
      {
        if (_isResolutionVisible != value)
        {
          _isResolutionVisible = value;
          RaisePropertyChanged(() => IsResolutionVisible);
        }
      }
    }

    public bool IsSingleImageParametersVisible
    {
      get => _isSingleImageParametersVisible;
      set
      {
        if(_isSingleImageParametersVisible != value)
        {
          _isSingleImageParametersVisible = value;
          RaisePropertyChanged(() => IsSingleImageParametersVisible);
        }
      }
    }

    /// <summary>
    /// No change notification is raised for these permission-based properties, so a bound view sees
    /// a permission change only when it reads the property again.
    /// </summary>
    public bool IsColorSpaceVisible => ApplicationHelper.Instance.IsEnabled(PermissionEnum.ImageExportColorSpaceChange);

    public bool IsResizeVisible => ApplicationHelper.Instance.IsEnabled(PermissionEnum.ImageExportResize);

    public bool IsSharpenVisible => ApplicationHelper.Instance.IsEnabled(PermissionEnum.ImageExportSharpen);

    /// <summary>
    /// JPEG and PNG show quality and resolution, TIFF shows its own properties and resolution, and
    /// GIF or any other format hides all three.
    /// </summary>
    public void SetFormat(FileFormats fileFormat)
    {
      switch (fileFormat)
      {
        case FileFormats.JPEG:
        case FileFormats.PNG:
          SetValues(true,false, true);
          break;
        case FileFormats.Gif:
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

    /// <summary>
    /// Sets the three format-dependent flags in one call so they stay consistent. Each setter
    /// notifies only if its flag differs from the stored value.
    /// </summary>
    public void SetValues(bool isQualityVisible, bool isPropertiesForTiffFormatVisible, bool isResolutionVisible)
    {
      IsQualityVisible = isQualityVisible;
      IsPropertiesForTiffFormatVisible = isPropertiesForTiffFormatVisible;
      IsResolutionVisible = isResolutionVisible;
    }
  }
}
