using System;
using System.Threading.Tasks;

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
        /// Checks the connection again, updates IsConnected and gives it.
        /// </summary>
        Task<bool> UpdateIsInternetConnectionAvailableAsync();

        /// <summary>
        /// Starts watching, against the servers of the program's Chinese version when asked.
        /// </summary>
        void Start(bool isChineseVersion = false);

        void Stop();
    }
}
