namespace Common.Core.Interfaces.ImageView
{
    /// <summary>
    /// Gives the editor's one image view, which the tools' views draw over.
    /// </summary>
    public interface ISingleImageViewFactory
    {
        IImageView GetSingleImageView();
    }
}
