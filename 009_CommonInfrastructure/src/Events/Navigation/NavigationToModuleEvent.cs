using Common.Infrastructure.Enums;
using Prism.Events;

namespace Common.Infrastructure.Events.Navigation
{
    /// <summary>
    /// Published when the editor navigates to a module; the payload is the new module.
    /// </summary>
    public class NavigationToModuleEvent : PubSubEvent<NavigationToViewEnum>
    {
    }
}
