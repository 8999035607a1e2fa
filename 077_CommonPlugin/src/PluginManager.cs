using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces.Plugin;
using Unity;

namespace Common.Plugin
{
    /// <summary>
    /// Whether the program runs as a plug-in of another host program; one for the program.
    /// </summary>
    public class PluginManager : IPluginManager
    {
        public static PluginManager Instance { get; } = new PluginManager();

        /// <summary>
        /// Set when the program was started by a host program to edit one of its images.
        /// </summary>
        public bool IsPluginMode { get; set; }

        /// <summary>
        /// The name of the host's image that the program edits as a plug-in.
        /// </summary>
        public string OriginalImageName { get; set; }

        /// <summary>
        /// The document that the host keeps as a smart object, opened and saved again in its place.
        /// </summary>
        public string SmartObjectDocumentPath { get; set; }

        public string OriginalImagePath { get; private set; }

        /// <summary>
        /// The host hands its image to the program as a start argument: the first one that names a file.
        /// </summary>
        public void Initialize(IReadOnlyCollection<string> arguments)
        {
            OriginalImagePath = arguments?.FirstOrDefault(File.Exists);
        }

        /// <summary>
        /// The window belongs to the user interface, which registers its dialog creator in the
        /// program's container.
        /// </summary>
        /// <summary>
        /// The file the host program takes back in as its image when the program closes.
        /// </summary>
        public string ImportedImagePath { get; private set; }

        public void ImportImage(string imagePath)
        {
            ImportedImagePath = imagePath;
        }

        public void ShowInstallWindow()
        {
            IOContainer.Instance.Resolve<IPluginDialogCreator>().ShowInstallWindow();
        }

        /// <summary>
        /// This build installs no plug-in into a host program, so there is none to bring up to date.
        /// </summary>
        public void CheckPluginsUpdate()
        {
        }
    }
}
