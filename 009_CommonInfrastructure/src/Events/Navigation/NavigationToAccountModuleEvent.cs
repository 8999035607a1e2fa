using Common.Infrastructure.Enums;
using Prism.Events;

namespace Common.Infrastructure.Events.Navigation
{
    /// <summary>
    /// Published when an account screen is shown; None when the account screens are left.
    /// </summary>
    public class NavigationToAccountModuleEvent : PubSubEvent<NavigationToAccountViewEnum>
    {
    }
}
