using System;
using Microsoft.Win32;

namespace Common.Native.Helpers
{
    /// <summary>
    /// Tells when the system goes to sleep (false) and when it wakes (true).
    /// </summary>
    public class DevicePowerNotificationListener
    {
        public event Action<bool> SystemStatusChanged;

        public DevicePowerNotificationListener()
        {
            SystemEvents.PowerModeChanged += OnPowerModeChanged;
        }

        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.Suspend)
            {
                SystemStatusChanged?.Invoke(false);
            }
            else if (e.Mode == PowerModes.Resume)
            {
                SystemStatusChanged?.Invoke(true);
            }
        }
    }
}
