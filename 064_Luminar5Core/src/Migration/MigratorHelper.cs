/*
 * Lets migration code work past unreadable directories. A directory counts as available only if it
 * exists and enumerating it returns at least one entry. ExecuteSafe runs an action, logs and
 * swallows UnauthorizedAccessException and IOException, and lets any other exception escape.
 */
using System;
using System.IO.Abstractions;
using Common.Infrastructure.Logics.Loggers;
using System.Linq;

namespace Luminar5.Core.Migration
{
    public class MigratorHelper
    {
        private readonly IFileSystem _fileSystemApi;

        public MigratorHelper(IFileSystem fileSystemApi)
        {
            _fileSystemApi = fileSystemApi;
        }

        public bool IsDirectoryAvailable(IDirectoryInfo directory)
        {
            // A null directory is reported as unavailable instead of throwing.
            return directory != null && IsDirectoryAvailable(directory.FullName);
        }

        public bool IsDirectoryAvailable(string directoryPath)
        {
            return _fileSystemApi.Directory.Exists(directoryPath) && IsDirectoryReadable(directoryPath);
        }

        public static void ExecuteSafe(Action action)
        {
            ExecuteSafe(() =>
            {
                action();
                return true;
            });
        }

        private bool IsDirectoryReadable(string directoryPath)
        {
            // Returns false both for an empty directory and when enumeration fails. In the failure
            // case ExecuteSafe yields default(bool).
            return ExecuteSafe(() => _fileSystemApi.Directory.EnumerateFileSystemEntries(directoryPath).Any());
        }

        private static void LogInfo(Exception e)
        {
            Log.Info($"Can't read data from directory or file. {e.Message}");
        }

        private static T ExecuteSafe<T>(Func<T> func)
        {
            try
            {
                return func();
            }
            catch (UnauthorizedAccessException e)
            {
                LogInfo(e);
            }
            catch (System.IO.IOException e)
            {
                LogInfo(e);
            }

            // Reached only after a caught exception. It returns default(T), which is false for
            // bool.
            return default;
        }
    }

}
