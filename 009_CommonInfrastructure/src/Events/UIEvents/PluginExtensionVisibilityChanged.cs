using Common.Infrastructure.Events.EventArgs;
using Prism.Events;

namespace Common.Infrastructure.Events.UIEvents
{
    /// <summary>
    /// A plug-in extension's view opens with the images it got, or closes (ExtensionType.None).
    /// </summary>
    public class PluginExtensionVisibilityChanged : PubSubEvent<PluginExtensionVisibilityArgs>
    {
    }
}
