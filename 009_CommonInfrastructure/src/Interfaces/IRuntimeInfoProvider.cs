using System;

namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// The version and name of the running program's entry assembly.
    /// </summary>
    public interface IRuntimeInfoProvider
    {
        Version GetCurrentVersion();

        string GetAssemblyName();
    }
}
