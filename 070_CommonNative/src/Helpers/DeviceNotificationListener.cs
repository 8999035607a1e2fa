/*
 * Polls the set of ready drive roots and raises DevicesChanged when it differs from the last set
 * seen. The first subscriber takes a snapshot and starts a three-second timer that later
 * subscribers share. One lock guards the snapshot, timer and handlers, and handlers run outside
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Common.Native.Helpers
{
    /// <summary>
    /// Tells when a drive or a share comes or goes: the ready drives are looked at every few
    /// seconds once someone listens.
    /// </summary>
    public class DeviceNotificationListener : IDisposable
    {
        private static readonly TimeSpan CheckInterval = TimeSpan.FromSeconds(3);

        private readonly object _sync = new object();
        private HashSet<string> _drives;
        private Timer _timer;
        private Action _devicesChanged;

        /// <summary>
        /// Raised on a worker thread when the set of ready drives changed.
        /// </summary>
        public event Action DevicesChanged
        {
            add
            {
                lock (_sync)
                {
                    _devicesChanged += value;
                    if (_timer == null)
                    {
                        // The snapshot is taken before the timer starts, so the first tick
                        // compares against the drives at subscription.
                        _drives = GetReadyDrives();
                        _timer = new Timer(_ => CheckDrives(), null, CheckInterval, CheckInterval);
                    }
                }
            }
            remove
            {
                lock (_sync)
                {
                    _devicesChanged -= value;
                }
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                _timer?.Dispose();
                // Clearing the timer lets a later subscriber start polling again.
                _timer = null;
            }
        }

        private void CheckDrives()
        {
            Action changed;
            lock (_sync)
            {
                HashSet<string> drives = GetReadyDrives();
                if (drives.SetEquals(_drives))
                {
                    return;
                }
                _drives = drives;
                // The handlers are copied under the lock and invoked after it is released, so the
                // lock is not held while they run.
                changed = _devicesChanged;
            }
            changed?.Invoke();
        }

        private static HashSet<string> GetReadyDrives()
        {
            // Roots such as "C:\" and "c:\" count as the same drive.
            return DriveInfo.GetDrives().Where(x => x.IsReady).Select(x => x.Name).ToHashSet(StringComparer.OrdinalIgnoreCase);
        }
    }
}
