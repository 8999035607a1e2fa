using Common.Infrastructure.Mediators.CommandManagers;

namespace Luminar.DAM.Core.Mediators
{
    /// <summary>
    /// The catalogue's command managers, one of each for the program.
    /// </summary>
    public class DAMCommandMediatorContainer : IDAMCommandMediatorContainer
    {
        public AttributesCommandManager AttributesCommands { get; } = new AttributesCommandManager();

        public CloudCommandManager CloudCommands { get; } = new CloudCommandManager();

        public NodeCommandManager NodeCommands { get; } = new NodeCommandManager();

        public GalleryCommandManager GalleryCommands { get; } = new GalleryCommandManager();
    }
}
