namespace Common.Infrastructure.Interfaces.ViewModels
{
    /// <summary>
    /// The view model of the develop tool.
    /// </summary>
    public interface IDevelopViewModel
    {
    }
}
