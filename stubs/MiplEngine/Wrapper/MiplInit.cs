// Stand-in for the engine's start and stop (part of the image engine, not rebuilt): it answers
// success when the engine's data folder exists and loads no ML framework.
using System;
using System.Collections.Generic;
using System.IO;
using Common.ImageProcessing.Primitives;

namespace MiplWrapper
{
    /// <summary>
    /// Starts and stops the image engine for the process and holds its ML run configuration. The
    /// engine behind it is the stand-in in stubs/MiplEngine, which loads no ML framework.
    /// </summary>
    public static class MiplInit
    {
        private static ModelRunConfig _runConfig = new ModelRunConfig { FrameworkConfig = FrameworkConfig.AUTO };

        /// <summary>
        /// The engine keeps its data in appDataFolder, which must exist; captureMessage receives the
        /// messages the engine reports (text, level, category).
        /// </summary>
        public static MiplInitErrorCode Initialize(MiplContext context, string appDataFolder, Action<string, int, string> captureMessage)
        {
            if (string.IsNullOrEmpty(appDataFolder) || !Directory.Exists(appDataFolder))
            {
                return MiplInitErrorCode.DataFolderNotFound;
            }

            // The stand-in engine has nothing to load and reports no messages.
            return MiplInitErrorCode.NoError;
        }

        public static void SetMLRunConfig(ModelRunConfig config)
        {
            _runConfig = config;
        }

        /// <summary>
        /// A forced CPU run reports NONE whatever framework is set.
        /// </summary>
        public static FrameworkConfig GetMLRunFramework()
        {
            return _runConfig.ForceCpu ? FrameworkConfig.NONE : _runConfig.FrameworkConfig;
        }

        /// <summary>
        /// The version of the engine's edit-state format: the engine's own version.
        /// </summary>
        public static string GetStateVersionString()
        {
            return typeof(mipl.Engine).Assembly.GetName().Version?.ToString();
        }

        /// <summary>
        /// The frameworks the engine has loaded; the stand-in engine loads none.
        /// </summary>
        public static List<FrameworkVersion> GetFrameworkVersions()
        {
            return new List<FrameworkVersion>();
        }

        /// <summary>
        /// Stops the engine; the run configuration goes back to its default.
        /// </summary>
        public static void TearDown()
        {
            _runConfig = new ModelRunConfig { FrameworkConfig = FrameworkConfig.AUTO };
        }
    }
}
