/*
 * Holds a snapshot of the operating system, processor and memory, set only at creation through
 * init accessors, and compares it with another snapshot.
 */
using Common.Infrastructure.Interfaces;

namespace Common.Web.Helpers.Hardware
{
    public class HardwareConfiguration : IHardwareConfiguration
    {
        public string OperatingSystem { get; init; }

        public string ProcessorArchitecture { get; init; }

        public int ProcessorCount { get; init; }

        public long TotalMemoryBytes { get; init; }

        /// <summary>
        /// True when there is no earlier snapshot or any of the four values differs; for example,
        /// the same machine reporting 8 GB instead of 16 GB counts as changed.
        /// </summary>
        public bool CheckIfConfigurationChanged(IHardwareConfiguration configuration)
        {
            return configuration == null || OperatingSystem != configuration.OperatingSystem || ProcessorArchitecture != configuration.ProcessorArchitecture
                || ProcessorCount != configuration.ProcessorCount || TotalMemoryBytes != configuration.TotalMemoryBytes;
        }
    }
}
