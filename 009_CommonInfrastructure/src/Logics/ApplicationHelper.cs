using System.Reflection;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Unity;

namespace Common.Infrastructure.Logics
{
    /// <summary>
    /// What the running program is, read from its entry assembly and its container, and which of
    /// its licensed features it may use.
    /// </summary>
    public class ApplicationHelper
    {
        private static readonly object SyncRoot = new object();
        private static ApplicationHelper _instance;

        /// <summary>
        /// Ends the program at once, as when it can't go on (no catalogue could be opened).
        /// </summary>
        public static void ForceExit()
        {
            System.Environment.Exit(0);
        }

        public static ApplicationHelper Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    return _instance ??= new ApplicationHelper();
                }
            }
        }

        /// <summary>
        /// The identity the program registered in its container.
        /// </summary>
        public IApplicationInfo AppInfo => IOContainer.Instance.Resolve<IApplicationInfo>();

        /// <summary>
        /// This program is the photo editor, not the HDR program.
        /// </summary>
        public bool IsLuminar => true;

        public bool IsAurora => false;

        public static string GetAboutVersion()
        {
            return Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? string.Empty;
        }

        public static string GetCopyright()
        {
            return Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright ?? string.Empty;
        }

        /// <summary>
        /// Licensed features are granted by the licence, which this build does not hold: every
        /// permission is refused.
        /// </summary>
        public bool IsEnabled(PermissionEnum permission)
        {
            return false;
        }

        /// <summary>
        /// Whether another of the maker's programs, by its name, is installed: its folder under the
        /// maker's folder in Program Files exists.
        /// </summary>
        public static bool IsEvderiaAppInstalled(string appName)
        {
            var programFiles = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
            return !string.IsNullOrEmpty(programFiles) && !string.IsNullOrEmpty(appName)
                && System.IO.Directory.Exists(System.IO.Path.Combine(programFiles, "Evderia", appName));
        }
    }
}
