using System.Collections.Generic;

namespace Common.Infrastructure.Interfaces.Plugin
{
    /// <summary>
    /// The program's plug-ins for host programs.
    /// </summary>
    public interface IPluginManager
    {
        /// <summary>
        /// Whether the program was started by a host program to edit one of its images.
        /// </summary>
        bool IsPluginMode { get; }

        /// <summary>
        /// The name of the host's image that the program edits as a plug-in.
        /// </summary>
        string OriginalImageName { get; }

        /// <summary>
        /// The path of the host's image, read from the start's arguments by Initialize.
        /// </summary>
        string OriginalImagePath { get; }

        /// <summary>
        /// Reads the host's image from the arguments the program was started with.
        /// </summary>
        void Initialize(IReadOnlyCollection<string> arguments);

        /// <summary>
        /// Opens the window that installs the plug-ins into the host programs.
        /// </summary>
        void ShowInstallWindow();

        /// <summary>
        /// The host programs installed on this machine that the plug-ins go into.
        /// </summary>
        IReadOnlyList<string> FindHosts();

        /// <summary>
        /// Brings the plug-ins already installed in the host programs up to this version.
        /// </summary>
        void CheckPluginsUpdate();

        /// <summary>
        /// Hands an exported file back to the host program, which takes it in as its image.
        /// </summary>
        void ImportImage(string imagePath);
    }
}
