namespace Luminar.UI.Interfaces
{
    /// <summary>
    /// The settings toolbar under the image; the injection models register its view model by it,
    /// and no caller uses a member of it.
    /// </summary>
    public interface IToolBarViewModel
    {
    }
}
