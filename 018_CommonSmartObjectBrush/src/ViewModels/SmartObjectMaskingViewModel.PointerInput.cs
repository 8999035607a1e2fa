using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.MVVM.Helper;

namespace Common.SmartObjectBrush.ViewModels;

public partial class SmartObjectMaskingViewModel
{
    /// <summary>
    /// A click not handled elsewhere toggles the object under it.
    /// </summary>
    private void PointSelectedCommandExecute(MouseButtonEventArgs args)
    {
        if (!args.Handled && TryGetImagePoint(args, out var point))
        {
            _smartObjectMaskingModel.ToggleOnPoint(point);
        }
    }

    /// <summary>
    /// Hovering previews the object under the pointer; off the image the preview is dropped.
    /// </summary>
    private void PreviewCommandExecute(MouseEventArgs args)
    {
        if (TryGetImagePoint(args, out var point))
        {
            _smartObjectMaskingModel.PreviewOnPoint(point);
        }
        else
        {
            _smartObjectMaskingModel.CancelPreview();
        }
    }

    /// <summary>
    /// The pointer as a pixel of the image as it is stored (back through flip and rotation);
    /// false off the drawn image or with no image state.
    /// </summary>
    private bool TryGetImagePoint(MouseEventArgs args, out Point point)
    {
        point = default;
        var image = UIHelper.FindChild<Image>(ImageView as ContentControl);
        if (image is null || _renderManager.ImageState is null)
            return false;

        var position = args.GetPosition(image);
        if (!new Rect(image.RenderSize).Contains(position))
            return false;

        var pixel = _renderManager.ImageState.GetFlipRotatePixel(_renderManager.ImageState.GetImagePointInPixel(position));
        point = new Point(pixel.X, pixel.Y);
        return true;
    }
}
