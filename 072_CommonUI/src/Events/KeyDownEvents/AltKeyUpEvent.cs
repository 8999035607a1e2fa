using System.Windows.Input;
using Prism.Events;

namespace Common.UI.Events.KeyDownEvents
{
    /// <summary>
    /// The Alt key was released.
    /// </summary>
    public class AltKeyUpEvent : PubSubEvent<KeyEventArgs>
    {
    }
}
