namespace Common.Infrastructure.Interfaces.Managers
{
    /// <summary>
    /// Keeps the account pages on one navigation.
    /// </summary>
    public interface IAccountNavigationSynchronizer
    {
    }
}
