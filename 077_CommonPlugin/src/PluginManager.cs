using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Interfaces.Plugin;
using Unity;

namespace Common.Plugin
{
    /// <summary>
    /// Whether the program runs as a plug-in of another host program; one for the program.
    /// </summary>
    public class PluginManager : IPluginManager
    {
        /// <summary>
        /// The switch a host program starts the program with, followed by the host's name and its
        /// images: -plugin WindowsExplorer "C:\Photos\IMG_0001.jpg".
        /// </summary>
        public const string PluginArgument = "-plugin";

        /// <summary>
        /// The folders of the host programs that the plug-ins go into, under Program Files\Adobe.
        /// </summary>
        private static readonly string[] HostNames = { "Photoshop", "Lightroom" };

        public static PluginManager Instance { get; } = new PluginManager();

        /// <summary>
        /// Set when the program was started by a host program to edit one of its images.
        /// </summary>
        public bool IsPluginMode { get; set; }

        /// <summary>
        /// The host program that started the program; None for a normal start or a host of another name.
        /// </summary>
        public PluginEnum CurrentPlugin { get; private set; }

        /// <summary>
        /// The extension the host started the program as, when the host's name is one; else None.
        /// </summary>
        public ExtensionType ExtensionType { get; private set; }

        /// <summary>
        /// The images the host handed in.
        /// </summary>
        public List<string> ImagePaths { get; } = new List<string>();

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
        /// The host hands its images to the program on the command line: the plug-in switch and the
        /// host's name make a plug-in start, and the arguments that name files are its images, the
        /// first of them the one edited and written back.
        /// </summary>
        public void Initialize(IReadOnlyCollection<string> arguments)
        {
            var list = arguments?.ToList() ?? new List<string>();
            int index = list.FindIndex(x => string.Equals(x, PluginArgument, StringComparison.OrdinalIgnoreCase));
            if (index >= 0)
            {
                IsPluginMode = true;
                string host = list.ElementAtOrDefault(index + 1);
                CurrentPlugin = Enum.TryParse(host, true, out PluginEnum plugin) ? plugin : PluginEnum.None;
                ExtensionType = Enum.TryParse(host, true, out ExtensionType type) ? type : ExtensionType.None;
            }

            ImagePaths.Clear();
            ImagePaths.AddRange(list.Where(File.Exists));
            OriginalImagePath = ImagePaths.FirstOrDefault();
            OriginalImageName = Path.GetFileName(OriginalImagePath);
        }

        /// <summary>
        /// The file the host program takes back in as its image when the program closes.
        /// </summary>
        public string ImportedImagePath { get; private set; }

        public void ImportImage(string imagePath)
        {
            ImportedImagePath = imagePath;
        }

        /// <summary>
        /// The window belongs to the user interface, which registers its dialog creator in the
        /// program's container.
        /// </summary>
        public void ShowInstallWindow()
        {
            IOContainer.Instance.Resolve<IPluginDialogCreator>().ShowInstallWindow();
        }

        /// <summary>
        /// The host programs installed here that the plug-ins go into (Photoshop, Photoshop Elements,
        /// Lightroom), by their folders under Program Files\Adobe.
        /// </summary>
        public IReadOnlyList<string> FindHosts()
        {
            string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string folder = string.IsNullOrEmpty(programFiles) ? null : Path.Combine(programFiles, "Adobe");
            if (folder == null || !Directory.Exists(folder))
            {
                return Array.Empty<string>();
            }

            return Directory.GetDirectories(folder).Select(Path.GetFileName)
                .Where(name => HostNames.Any(host => name.Contains(host, StringComparison.OrdinalIgnoreCase)))
                .OrderBy(name => name, StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>
        /// This build installs no plug-in into a host program, so there is none to bring up to date.
        /// </summary>
        public void CheckPluginsUpdate()
        {
        }
    }
}
