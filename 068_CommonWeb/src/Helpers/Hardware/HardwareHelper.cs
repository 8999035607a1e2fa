using System;
using System.Runtime.InteropServices;
using Common.Infrastructure.Interfaces;

namespace Common.Web.Helpers.Hardware
{
    /// <summary>
    /// Reads the machine's configuration for the start-up analytics.
    /// </summary>
    public class HardwareHelper : IHardwareHelper
    {
        public IHardwareConfiguration GetHardwareConfiguration()
        {
            return new HardwareConfiguration
            {
                OperatingSystem = RuntimeInformation.OSDescription,
                ProcessorArchitecture = RuntimeInformation.ProcessArchitecture.ToString(),
                ProcessorCount = Environment.ProcessorCount,
                TotalMemoryBytes = GC.GetGCMemoryInfo().TotalAvailableMemoryBytes,
            };
        }
    }
}
