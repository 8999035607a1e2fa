using System;

namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// Watches whether the program can reach the internet, and tells when that changes.
    /// </summary>
    public interface IInternetConnectionMonitor
    {
        bool IsConnected { get; }

        event Action<bool> ConnectionStatusChanged;

        /// <summary>
        /// Starts watching, against the servers of the program's Chinese version when asked.
        /// </summary>
        void Start(bool isChineseVersion);

        void Stop();
    }
}
