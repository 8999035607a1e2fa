using System.Windows.Input;
using Prism.Events;

namespace Common.UI.Events.KeyDownEvents
{
    /// <summary>
    /// The Alt key was pressed.
    /// </summary>
    public class AltKeyDownEvent : PubSubEvent<KeyEventArgs>
    {
    }
}
