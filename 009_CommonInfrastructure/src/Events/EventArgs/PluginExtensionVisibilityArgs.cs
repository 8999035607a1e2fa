using System.Collections.Generic;
using Common.Infrastructure.Enums.Plugin;

namespace Common.Infrastructure.Events.EventArgs
{
    /// <summary>
    /// The plug-in extension to show (None to close it) and the images it works on.
    /// </summary>
    public class PluginExtensionVisibilityArgs
    {
        public PluginExtensionVisibilityArgs(ExtensionType extensionType, List<string> imagePaths)
        {
            ExtensionType = extensionType;
            ImagePaths = imagePaths;
        }

        public ExtensionType ExtensionType { get; }

        public List<string> ImagePaths { get; }
    }
}
