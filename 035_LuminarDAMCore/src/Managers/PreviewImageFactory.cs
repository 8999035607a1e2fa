/*
 * Turns a decoded BitmapFrame, an encoded byte buffer, or common image info into an IPreviewImage.
 * The byte and image-info overloads first get a BitmapFrame from NativeImageCodec and then go
 * through the BitmapFrame overload. That overload returns null for a null frame and otherwise ties
 * the preview to the current container's task manager and the dispatcher.
 */
using System.IO;
using System.Windows.Media.Imaging;
using Common.Core.Images.Bitmap;
using Common.Core.Images.Base;
using Common.Core.Models.Image;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Images;
using Luminar.DAM.Core.Containers;

namespace Luminar.DAM.Core.Managers;

public class PreviewImageFactory : IPreviewImageFactory
{
    private readonly MainContainer _mainContainer;
    private readonly IDispatcher _dispatcher;

    public PreviewImageFactory(MainContainer mainContainer, IDispatcher dispatcher)
    {
        _mainContainer = mainContainer;
        _dispatcher = dispatcher;
    }

    public IPreviewImage CreatePreview(BitmapFrame preview)
    {
        if (preview == null)
            return null;
        
        return new BitmapPreviewImage(preview, _mainContainer.Current.TaskManager, _dispatcher);
    }
    
    public IPreviewImage CreatePreview(byte[] buffer)
    {
        // The stream is a read-only view over the whole buffer. It is disposed when this method
        // returns, after the preview has been created.
        using var stream = new MemoryStream(buffer, 0, buffer.Length, false, true);
        var preview = NativeImageCodec.LoadImageFromStream(stream);
        return CreatePreview(preview);
    }
    
    public IPreviewImage CreatePreview(ICommonImageInfo image)
    {
        var preview = NativeImageCodec.CreateBitmapFrame(image);
        return CreatePreview(preview);
    }
}
