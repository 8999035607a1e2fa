using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Common.Settings.Application
{
    /// <summary>
    /// The command line the program was started with, as the start hands it in.
    /// </summary>
    public class ArgumentsProvider : IArgumentsProvider
    {
        /// <summary>
        /// The argument Windows starts the program with when a click on one of its system
        /// notifications launches it.
        /// </summary>
        private const string NotificationLaunchArgument = "-ToastActivated";

        public ArgumentsProvider(IReadOnlyList<string> args, string appUrlId)
        {
            Args = args ?? Array.Empty<string>();
            AppUrlId = appUrlId;
        }

        public IReadOnlyList<string> Args { get; }

        public string AppUrlId { get; }

        public string GetCatalogPathFromArgs(string catalogExtension)
        {
            return Args.FirstOrDefault(arg => string.Equals(Path.GetExtension(arg), catalogExtension, StringComparison.OrdinalIgnoreCase));
        }

        public bool IsLaunchFromSystemNotification()
        {
            return Args.Contains(NotificationLaunchArgument, StringComparer.OrdinalIgnoreCase);
        }
    }
}
