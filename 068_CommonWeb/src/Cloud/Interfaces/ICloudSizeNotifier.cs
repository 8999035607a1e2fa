using System;

namespace Common.Web.Cloud.Interfaces
{
    /// <summary>
    /// Tells those who show the cloud storage how much of it the user has and uses, in gigabytes.
    /// </summary>
    public interface ICloudSizeNotifier
    {
        event Action<double, double> StorageSizeUpdateReceived;
    }
}
