using Prism.Events;

namespace Common.UI.Popups.PopupEvents
{
    /// <summary>
    /// Asks for the share popup to be shown (true) or hidden (false).
    /// </summary>
    public class PopupShareExecuteEvent : PubSubEvent<bool>
    {
    }
}
