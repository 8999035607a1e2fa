namespace Common.Infrastructure.Interfaces.ViewModels
{
    /// <summary>
    /// The top toolbar's view model.
    /// </summary>
    public interface ITopToolbarViewModel
    {
    }
}
