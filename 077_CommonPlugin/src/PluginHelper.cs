using System.Collections.Generic;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Interfaces.Plugin;

namespace Common.Plugin
{
    /// <summary>
    /// Whether the program runs as a plug-in of another host program, and as which extension, as the
    /// plug-in manager read them from the start; one for the program. A normal start is no plug-in
    /// and no extension.
    /// </summary>
    public class PluginHelper : IPluginHelper
    {
        public static PluginHelper Instance { get; } = new PluginHelper();

        public bool IsPluginMode => PluginManager.Instance.IsPluginMode;

        public ExtensionType ExtensionType => PluginManager.Instance.ExtensionType;

        public List<string> ImagePathsList => PluginManager.Instance.ImagePaths;

        public bool IsExportCompleted { get; set; }

        public bool IsPhotoshopPlugin()
        {
            return IsPluginMode && ExtensionType == ExtensionType.PhotoshopPlugin;
        }

        public void ExportExecuted()
        {
            IsExportCompleted = true;
        }
    }
}
