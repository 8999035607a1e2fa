using System;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// The running application's identity: its name, version and edition.
    /// </summary>
    public interface IApplicationInfo
    {
        string AppName { get; }

        Version AppVersion { get; }

        /// <summary>
        /// The version as major.minor.build.
        /// </summary>
        string AppVersionShort { get; }

        bool IsChineseVersion { get; }

        /// <summary>
        /// Who distributes the build.
        /// </summary>
        DistributorType DistributorType => DistributorType.None;

        int DefaultPresetGroupId { get; }

        ApplicationIDEnum ApplicationID { get; }

        /// <summary>
        /// The version of the engine's edit states that this program writes.
        /// </summary>
        string MiplStateVersion { get; }
    }
}
