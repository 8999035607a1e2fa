using System.Windows.Input;
using Prism.Events;

namespace Common.UI.Events.KeyDownEvents
{
    /// <summary>
    /// The Escape key was pressed.
    /// </summary>
    public class EscapeKeyDownEvent : PubSubEvent<KeyEventArgs>
    {
    }
}
