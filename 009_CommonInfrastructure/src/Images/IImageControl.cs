namespace Common.Infrastructure.Images
{
    /// <summary>
    /// A control that shows an image (a preview in the gallery, a template's picture).
    /// </summary>
    public interface IImageControl
    {
        System.Windows.Media.ImageSource Source { get; }
    }
}
