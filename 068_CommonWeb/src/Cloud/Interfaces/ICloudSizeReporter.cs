namespace Common.Web.Cloud.Interfaces
{
    /// <summary>
    /// Tells how much of the cloud storage the user has and uses, in gigabytes, each time the
    /// cloud says so.
    /// </summary>
    public interface ICloudSizeReporter : ICloudSizeNotifier
    {
        void RaiseStorageSizeUpdateReceived(double memoryLimit, double usedMemory);
    }
}
