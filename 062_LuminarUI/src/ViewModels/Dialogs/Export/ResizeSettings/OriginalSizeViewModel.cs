/*
 * Keeps the image at its own size while showing the size that will be exported. The owner can
 * update that size later through UpdateSize.
 */
using Common.Files.Export;

namespace Luminar.UI.ViewModels.Dialogs.Export.ResizeSettings;

public class OriginalSizeViewModel : ResizeSettingsViewModel
{
    private int _width;
    private int _height;

    public int Width
    {
        get => _width;
        private set
        {
            SetProperty(ref _width, value);
        }
    }

    public int Height
    {
        get => _height;
        private set
        {
            SetProperty(ref _height, value);
        }
    }

    /// <summary>
    /// Hides the size until both sides are known and positive.
    /// </summary>
    public override bool IsSizeVisible => Width > 0 && Height > 0;

    public OriginalSizeViewModel(int defaultWidth, int defaultHeight) : base(defaultWidth, defaultHeight)
    {
        _width = defaultWidth;
        _height = defaultHeight;
    }

    public override void Apply(ExportParameters parameters)
    {
        base.Apply(parameters);
        parameters.Width = Width;
        parameters.Height = Height;
    }

    public void UpdateSize(int width, int height)
    {
        Width = width;
        Height = height;
            
        // Raised by hand because IsSizeVisible is computed from Width and Height and has no setter
        // of its own.
        RaisePropertyChanged(nameof(IsSizeVisible));
    }
}
