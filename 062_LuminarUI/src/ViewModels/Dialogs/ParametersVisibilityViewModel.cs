/*
 * Holds the visibility flags for the export dialog's option controls and switches them as a group
 * when the file format changes. SetFormat picks one fixed set of flags per format and hands it to
 * SetValues, which assigns each flag through its property setter. IsSingleImageParametersVisible
 * is not part of that set; it changes only when assigned directly.
 */
using Common.Infrastructure.DataModels.Export.Enums;
using Common.MVVM;

namespace Luminar.UI.ViewModels.Dialogs;

public class ParametersVisibilityViewModel : ObservableItem
{
    private bool _isQualityVisible;
    private bool _isPropertiesForTiffFormatVisible;
    private bool _isResolutionVisible;
    private bool _isSingleImageParametersVisible;
    private bool _isTransparentVisible;
    private bool _isDepthVisible;
    private bool _isColorSpaceVisible;
    private bool _isResizeVisible;
    private bool _isSharpenVisible;
    private bool _isSizeVisible;

    public bool IsQualityVisible
    {
        get => _isQualityVisible;
        set => SetProperty(ref _isQualityVisible, value);
    }

    /// <summary>
    /// Stored in _isPropertiesForTiffFormatVisible. Among the formats handled in SetFormat, only
    /// HEIC turns it on.
    /// </summary>
    public bool IsCompressionVisible
    {
        get => _isPropertiesForTiffFormatVisible;
        set => SetProperty(ref _isPropertiesForTiffFormatVisible, value);
    }

    public bool IsResolutionVisible
    {
        get => _isResolutionVisible;
        set => SetProperty(ref _isResolutionVisible, value);
    }

    public bool IsSingleImageParametersVisible
    {
        get => _isSingleImageParametersVisible;
        set => SetProperty(ref _isSingleImageParametersVisible, value);
    }

    public bool IsTransparentVisible
    {
        get => _isTransparentVisible;
        set => SetProperty(ref _isTransparentVisible, value);
    }

    public bool IsDepthVisible
    {
        get => _isDepthVisible;
        set => SetProperty(ref _isDepthVisible, value);
    }

    public bool IsColorSpaceVisible
    {
        get => _isColorSpaceVisible;
        set => SetProperty(ref _isColorSpaceVisible, value);
    }

    public bool IsResizeVisible
    {
        get => _isResizeVisible;
        set => SetProperty(ref _isResizeVisible, value);
    }

    public bool IsSizeVisible
    {
        get => _isSizeVisible;
        set => SetProperty(ref _isSizeVisible, value);
    }

    public bool IsSharpenVisible
    {
        get => _isSharpenVisible;
        set => SetProperty(ref _isSharpenVisible, value);
    }

    public void SetFormat(FileFormats fileFormat)
    {
        // Formats without their own case fall to the default. It hides quality, compression,
        // resolution, transparency and depth but keeps resize, sharpen, size and color space.
        switch (fileFormat)
        {
            // JPEG and TIFF differ only in transparency, which TIFF shows.
            case FileFormats.JPEG:
                SetValues(isQualityVisible: true, 
                    isCompressionVisible: false, 
                    isResolutionVisible: true, 
                    isTransparentVisible: false, 
                    isDepthVisisble: false,
                    isResizeVisible: true,
                    isSharpenVisible: true,
                    isSizeVisible: true);
                break;
            case FileFormats.TIFF:
                SetValues(isQualityVisible: true,
                    isCompressionVisible: false,
                    isResolutionVisible: true,
                    isTransparentVisible: true,
                    isDepthVisisble: false,
                    isResizeVisible: true,
                    isSharpenVisible: true,
                    isSizeVisible: true);
                break;
            // PNG shows depth and transparency but hides quality and resolution.
            case FileFormats.PNG:
                SetValues(isQualityVisible: false, 
                    isCompressionVisible: false, 
                    isResolutionVisible: false, 
                    isTransparentVisible: true, 
                    isDepthVisisble: true, 
                    isResizeVisible: true,
                    isSharpenVisible: true,
                    isSizeVisible: true);
                break;
            // HEIC is the only case that shows compression, and it hides quality.
            case FileFormats.HEIC:
                SetValues(isQualityVisible: false, 
                    isCompressionVisible: true, 
                    isResolutionVisible: true, 
                    isTransparentVisible: true, 
                    isDepthVisisble: true, 
                    isResizeVisible: true,
                    isSharpenVisible: true,
                    isSizeVisible: true);
                break;
            // DNG is the only case that hides every control, color space included. Every other
            // case leaves color space at its default of true.
            case FileFormats.DNG:
                SetValues(isQualityVisible: false,
                    isCompressionVisible: false,
                    isResolutionVisible: false,
                    isTransparentVisible: false,
                    isDepthVisisble: false,
                    isColorSpaceVisible: false,
                    isResizeVisible: false,
                    isSharpenVisible: false,
                    isSizeVisible: false);
                break;
            default:
                SetValues(isQualityVisible: false, 
                    isCompressionVisible: false, 
                    isResolutionVisible: false, 
                    isTransparentVisible: false, 
                    isDepthVisisble: false, 
                    isResizeVisible: true,
                    isSharpenVisible: true,
                    isSizeVisible: true);
                break;
        }
    }

    /// <summary>
    /// The optional parameters default to true, so a caller that omits color space, resize, sharpen
    /// or size shows those controls. Values are assigned through the properties rather than the
    /// fields, so each one goes through SetProperty.
    /// </summary>
    public void SetValues(bool isQualityVisible, 
        bool isCompressionVisible, 
        bool isResolutionVisible, 
        bool isTransparentVisible, 
        bool isDepthVisisble,
        bool isColorSpaceVisible = true,
        bool isResizeVisible = true,
        bool isSharpenVisible = true,
        bool isSizeVisible = true)
    {
        IsSizeVisible = isSizeVisible;
        IsColorSpaceVisible = isColorSpaceVisible;
        IsResizeVisible = isResizeVisible;
        IsSharpenVisible = isSharpenVisible;
        IsQualityVisible = isQualityVisible;
        IsCompressionVisible = isCompressionVisible;
        IsResolutionVisible = isResolutionVisible;
        IsTransparentVisible = isTransparentVisible;
        IsDepthVisible = isDepthVisisble;
    }
}
