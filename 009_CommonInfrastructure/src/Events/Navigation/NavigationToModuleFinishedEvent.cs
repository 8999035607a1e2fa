using Common.Infrastructure.Enums;
using Prism.Events;

namespace Common.Infrastructure.Events.Navigation
{
    /// <summary>
    /// Published once the editor has navigated to a module; the payload is the new module.
    /// </summary>
    public class NavigationToModuleFinishedEvent : PubSubEvent<NavigationToViewEnum>
    {
    }
}
