namespace Common.Core.Interfaces.ImageView
{
    /// <summary>
    /// The image view the tools draw over, with the view model that takes their settings.
    /// </summary>
    public interface IImageView
    {
        IImageViewModel ViewModel { get; }
    }
}
