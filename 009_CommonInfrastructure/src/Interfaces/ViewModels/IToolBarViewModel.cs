namespace Common.Infrastructure.Interfaces.ViewModels
{
    /// <summary>
    /// The view model of the image's settings bar (compare, zoom, the edit state), resolved by
    /// the main content; no caller reads a member through it.
    /// </summary>
    public interface IToolBarViewModel
    {
    }
}
