using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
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

        public DAMFilesCommandManager DamFilesCommands { get; } = new DAMFilesCommandManager();

        public DAMHistoryCommandManager DamHistoryCommands { get; } = new DAMHistoryCommandManager();

        /// <summary>
        /// The common container's: the catalogue's shortcuts zoom and compare the one image view,
        /// and step through the one presets list, whose handlers are attached there.
        /// </summary>
        public ContentCommandManager ContentCommands => CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().ContentCommands;

        public PresetsCommandManager PresetsCommands => CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().PresetsCommands;

        public PanelsVisibiltyCommandManager PanelsVisibilityCommands => CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().PanelsVisibilityCommands;
    }
}
