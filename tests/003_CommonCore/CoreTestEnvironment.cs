/*
 * Sets up, once per run, the shared container and processing settings that core classes read.
 * Ensure registers in IOContainer a paths provider rooted in a temp folder and a fixed application
 * info. Tests call Ensure before using document or cache code. The lock and the IsRegistered check
 * make repeated and concurrent calls do nothing once setup is done.
 */
using System;
using System.IO;
using Common.Core.Containers;
using Common.Core.DataModels;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Unity;

namespace Tests.CommonCore
{
    /// <summary>
    /// What the program hands the editor core at start: its container, paths and identity.
    /// </summary>
    internal static class CoreTestEnvironment
    {
        private static readonly object Sync = new object();

        public static string Root { get; } = Directory.CreateTempSubdirectory("core-tests").FullName;

        public static IPathsProvider Paths { get; } = new TestPathsProvider(Root);

        public static void Ensure()
        {
            lock (Sync)
            {
                // Only a container without IApplicationInfo is replaced, for example one that
                // another test class put there.
                if (IOContainer.Instance?.IsRegistered<IApplicationInfo>() == true)
                {
                    return;
                }

                AppStorages.AppSettings.ProcessingSettings = new ProcessingSettings(System.Drawing.Color.Black, ".lmp", ".mplumpack");
                var container = new UnityContainer();
                container.RegisterInstance(Paths);
                container.RegisterInstance<IApplicationInfo>(new TestApplicationInfo());
                IOContainer.Instance = container;
            }
        }

        /// <summary>
        /// An absolute application name makes the settings folder the test's own folder.
        /// </summary>
        private sealed class TestPathsProvider : PathsProvider
        {
            public TestPathsProvider(string root)
                : base(root)
            {
            }

            /// <summary>
            /// The cache folder sits inside the settings folder, so everything the tests cache
            /// stays under Root.
            /// </summary>
            public override string GetCacheFolderPath() => Path.Combine(GetAppSettingsFolder(), "Cache");
        }

        private sealed class TestApplicationInfo : IApplicationInfo
        {
            public string AppName => "Tests";
            public Version AppVersion => new Version(1, 2, 3, 4);
            public string AppVersionShort => "1.2.3";
            public bool IsChineseVersion => false;
            public int DefaultPresetGroupId => 1;
            public ApplicationIDEnum ApplicationID => ApplicationIDEnum.Unknown;
            public string MiplStateVersion => "1";
        }
    }
}
