namespace Common.Core.Interfaces.ImageView
{
    /// <summary>
    /// The background colour choice of an image view.
    /// </summary>
    public interface IBackgroundColorViewModel
    {
    }
}
