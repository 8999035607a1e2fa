using System;

namespace Common.UI.Events.SystemEvents
{
    public class MonitorColorProfileChangedEventArgs : EventArgs
    {
    }
}
