/*
 * Exposes one command manager for each area of the editor (batch, content, files, history, modes,
 * tools, image, layers, masks, gallery and panel visibility) as read-only properties, so a
 * consumer takes the manager it needs from one container instance.
 */
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.CommandManagers;

namespace Common.Infrastructure.Mediators
{
    public interface ICommandMediatorContainerInstance
    {
        /*Normal CommandManager */
        BatchCommandManager BatchManager { get; }
        ContentCommandManager ContentManager { get; }
        FilesCommandManager FilesManager { get; }
        HistoryCommandManager HistoryManager { get; }
        ModesCommandManager ModesManager { get; }
        ToolsCommandManager ToolsManager { get; }
        ImageCommandManager ImageManager { get; }
        LayersCommandManager LayersManager { get; }
        MaskCommandManager MaskManager { get; }
        GalleryCommandManager GalleryCommandManager { get; }
        PanelsVisibiltyCommandManager PanelsVisibilityManager { get; }
    }
}
