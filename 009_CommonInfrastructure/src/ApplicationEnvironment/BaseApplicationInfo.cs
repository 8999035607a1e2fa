using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Special;

namespace Common.Infrastructure.ApplicationEnvironment
{
    /// <summary>
    /// What the running program is: its name (the folder name its paths provider uses, else the
    /// entry assembly's name), its version and whether it was installed from the Windows Store.
    /// Each product says its own identifiers.
    /// </summary>
    public abstract class BaseApplicationInfo : IApplicationInfo
    {
        // Store packages are installed under this folder of Program Files.
        private const string WindowsStoreFolderName = "WindowsApps";

        private readonly IPathsProvider _pathsProvider;

        protected BaseApplicationInfo()
        {
        }

        protected BaseApplicationInfo(IPathsProvider pathsProvider)
        {
            _pathsProvider = pathsProvider;
        }

        public abstract string AppNameLicensing { get; }

        public abstract ApplicationIDEnum ApplicationID { get; }

        public abstract ApplicationTypeEnum ApplicationType { get; }

        /// <summary>
        /// The maker distributes the build unless an edition says otherwise.
        /// </summary>
        public virtual DistributorType DistributorType => DistributorType.None;

        public abstract BundleIdEnum BundleId { get; }

        public abstract int DefaultPresetGroupId { get; }

        public virtual bool IsChineseVersion => false;

        public string AppName => _pathsProvider?.GetApplicationDataFolderName() ?? Assembly.GetEntryAssembly()?.GetName().Name;

        public Version AppVersion => Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0);

        public string AppVersionShort => $"{AppVersion.Major}.{AppVersion.Minor}.{Math.Max(AppVersion.Build, 0)}";

        /// <summary>
        /// The version of the image engine's edit-state format; the products that know their engine
        /// give it.
        /// </summary>
        public virtual string MiplStateVersion => null;

        public bool IsWindowsStore
        {
            get
            {
                string location = Assembly.GetEntryAssembly()?.Location ?? string.Empty;
                return location.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                               .Contains(WindowsStoreFolderName, StringComparer.OrdinalIgnoreCase);
            }
        }
    }
}
