using Common.Infrastructure.Images;

namespace Common.UI.Interfaces
{
    /// <summary>
    /// Shows an image's preview behind the main window's content, or takes it away.
    /// </summary>
    public interface IWindowBackgroundChanger
    {
        void SetPreview(IImageControl preview);

        void RemovePreview();
    }
}
