using System.Collections.Generic;
using Common.Infrastructure.Enums.Plugin;

namespace Common.Infrastructure.Interfaces.Plugin
{
    /// <summary>
    /// Whether the program runs as a plug-in of another host program.
    /// </summary>
    public interface IPluginHelper
    {
        bool IsPluginMode { get; }

        bool IsPhotoshopPlugin();

        /// <summary>
        /// The extension the program was started as; None for a normal start.
        /// </summary>
        ExtensionType ExtensionType { get; }

        /// <summary>
        /// The images the host handed in.
        /// </summary>
        List<string> ImagePathsList { get; }

        /// <summary>
        /// Set once the edited image has been handed back to the host.
        /// </summary>
        bool IsExportCompleted { get; set; }

        /// <summary>
        /// Tells the host that the export it waits for is done.
        /// </summary>
        void ExportExecuted();
    }
}
