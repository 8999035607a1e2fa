using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Common.Infrastructure.Interfaces;

namespace Common.Web.Helpers.Hardware
{
    /// <summary>
    /// Reads the machine's configuration for the start-up analytics.
    /// </summary>
    public class HardwareHelper : IHardwareHelper
    {
        // Windows' device class of the display adapters; each adapter is a numbered subkey.
        private const string DisplayAdaptersKey = @"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}";
        // The adapter whose drivers the update-drivers notice sends the user to.
        private const string UnsupportedAdapter = "Iris(R) Xe MAX";

        /// <summary>
        /// False when an installed display adapter is the one the update-drivers notice is for;
        /// true when none is, or when the adapters can't be read.
        /// </summary>
        public static bool GetIsSupportDisplayAdapters()
        {
            if (!OperatingSystem.IsWindows())
                return true;
            try
            {
                using var adapters = Registry.LocalMachine.OpenSubKey(DisplayAdaptersKey);
                foreach (var name in adapters?.GetSubKeyNames() ?? Array.Empty<string>())
                {
                    using var adapter = adapters.OpenSubKey(name);
                    if ((adapter?.GetValue("DriverDesc") as string)?.Contains(UnsupportedAdapter, StringComparison.OrdinalIgnoreCase) == true)
                        return false;
                }
            }
            catch (Exception)
            {
                // Adapters that can't be read count as supported: no notice.
            }
            return true;
        }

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
