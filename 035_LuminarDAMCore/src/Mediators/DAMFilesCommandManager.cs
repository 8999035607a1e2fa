using System.Collections.Generic;
using Common.Infrastructure.Mediators.Base;

namespace Luminar.DAM.Core.Mediators
{
    /// <summary>
    /// The catalogue's file commands: add images (chosen or dragged in), the preferences, and
    /// opening a catalogue from the history or from the cloud.
    /// </summary>
    public class DAMFilesCommandManager
    {
        public CommandMediator OpenImages { get; } = new CommandMediator();
        public ParametricCommandMediator<List<string>> OpenDraggedImages { get; } = new ParametricCommandMediator<List<string>>();
        public CommandMediator ShowPreferences { get; } = new CommandMediator();
        public ParametricCommandMediator<string> OpenCatalogFromHistory { get; } = new ParametricCommandMediator<string>();

        /// <summary>
        /// Takes the signed-in user's id.
        /// </summary>
        public ParametricCommandMediator<string> OpenCloudCatalog { get; } = new ParametricCommandMediator<string>();
    }
}
