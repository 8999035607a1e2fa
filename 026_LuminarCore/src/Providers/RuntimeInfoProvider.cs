/*
 * Reads the version and simple name of the process's entry assembly through reflection.
 */
using System;
using Common.Infrastructure.Interfaces;
using System.Reflection;

namespace Luminar.Core.Providers
{
    public class RuntimeInfoProvider : IRuntimeInfoProvider
    {
        public Version GetCurrentVersion()
        {
            // Yields null instead of throwing when the process has no entry assembly.
            return Assembly.GetEntryAssembly()?.GetName().Version;
        }

        public string GetAssemblyName()
        {
            return Assembly.GetEntryAssembly()?.GetName().Name;
        }
    }
}
