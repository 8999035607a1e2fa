/*
 * Compares an offered version string with the application's version. The application's version is
 * looked up in the program's container each time it is used.
 */
using System;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.Update.Interfaces;
using Unity;

namespace Common.Update.Helpers
{
    /// <summary>
    /// Compares with the version of the application registered in the program's container.
    /// </summary>
    public class VersionHelper : IVersionHelper
    {
        private static Version ApplicationVersion => IOContainer.Instance.Resolve<IApplicationInfo>().AppVersion;

        public bool IsVersionActual(string actualVersion)
        {
            // Text that does not parse gives false. Version compares part by part, so "1.2.10" is
            // newer than 1.2.9, and an equal version is not newer.
            return Version.TryParse(actualVersion, out var version) && version > ApplicationVersion;
        }

        public string GetApplicationVersion()
        {
            return ApplicationVersion.ToString();
        }
    }
}
