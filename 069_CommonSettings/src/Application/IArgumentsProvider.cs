using System.Collections.Generic;

namespace Common.Settings.Application
{
    /// <summary>
    /// The command line the program was started with: a catalogue to open, the program's own links
    /// and a start from a system notification.
    /// </summary>
    public interface IArgumentsProvider
    {
        IReadOnlyList<string> Args { get; }

        /// <summary>
        /// The scheme that starts the program's own links.
        /// </summary>
        string AppUrlId { get; }

        /// <summary>
        /// The catalogue file named on the command line (one with the catalogue extension given);
        /// null when none is.
        /// </summary>
        string GetCatalogPathFromArgs(string catalogExtension);

        bool IsLaunchFromSystemNotification();
    }
}
