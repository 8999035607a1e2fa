using System;
using Common.Web.Cloud.Interfaces;

namespace Common.Web.Cloud
{
    /// <summary>
    /// Passes the cloud storage's size, as the sync reads it, to those who show it.
    /// </summary>
    public class CloudSizeReporter : ICloudSizeReporter
    {
        public event Action<double, double> StorageSizeUpdateReceived;

        public void RaiseStorageSizeUpdateReceived(double memoryLimit, double usedMemory)
        {
            StorageSizeUpdateReceived?.Invoke(memoryLimit, usedMemory);
        }
    }
}
