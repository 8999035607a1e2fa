namespace Common.Infrastructure.Interfaces.Managers
{
    /// <summary>
    /// Keeps the views of the main window on one navigation.
    /// </summary>
    public interface INavigationSynchronizer
    {
    }
}
