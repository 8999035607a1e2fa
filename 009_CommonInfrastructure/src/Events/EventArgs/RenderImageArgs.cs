using Common.ImageProcessing.Primitives;

namespace Common.Infrastructure.Events.EventArgs
{
    /// <summary>
    /// An image that the engine rendered for a document: the document's identifier, the image, the
    /// image to compare with (if any) and the render's status.
    /// </summary>
    public class RenderImageArgs
    {
        public RenderImageArgs(string imageGuid, ICommonImageInfo miplImage)
            : this(imageGuid, miplImage, null, WrapRenderResultStatusEnum.OK)
        {
        }

        public RenderImageArgs(string imageGuid, RenderDataResult result)
            : this(imageGuid, result.Image, null, result.Status)
        {
        }

        public RenderImageArgs(string imageGuid, ICommonImageInfo miplImage, ICommonImageInfo compareImage, WrapRenderResultStatusEnum status)
        {
            ImageGuid = imageGuid;
            MiplImage = miplImage;
            CompareImage = compareImage;
            Status = status;
        }

        public string ImageGuid { get; }

        public ICommonImageInfo MiplImage { get; }

        public ICommonImageInfo CompareImage { get; }

        public WrapRenderResultStatusEnum Status { get; }
    }
}
