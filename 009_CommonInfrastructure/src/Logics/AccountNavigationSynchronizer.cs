using Common.Infrastructure.Interfaces.Managers;

namespace Common.Infrastructure.Logics
{
    /// <summary>
    /// Keeps the account pages on one navigation.
    /// </summary>
    public class AccountNavigationSynchronizer : IAccountNavigationSynchronizer
    {
    }
}
