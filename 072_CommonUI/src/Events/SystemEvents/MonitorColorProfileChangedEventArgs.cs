using System;

namespace Common.UI.Events.SystemEvents
{
    public class MonitorColorProfileChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The monitor's new colour profile file.
        /// </summary>
        public string ColorProfilePath { get; init; }
    }
}
