namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// The machine the program runs on, as the start-up analytics report it.
    /// </summary>
    public interface IHardwareConfiguration
    {
        string OperatingSystem { get; }

        string ProcessorArchitecture { get; }

        int ProcessorCount { get; }

        long TotalMemoryBytes { get; }

        /// <summary>
        /// Whether the given configuration differs from this one.
        /// </summary>
        bool CheckIfConfigurationChanged(IHardwareConfiguration configuration);
    }
}
