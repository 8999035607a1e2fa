/*
 * Gathers the shared command managers into read-only properties named by area (batch, content,
 * files, history, modes, tools, layers, masks, image, panel visibility and presets), so callers
 * reach each area's commands through one container object.
 */
using Common.Infrastructure.Mediators.Abstract;

namespace Common.Infrastructure.Mediators
{
    public interface ICommonCommandMediatorContainer
    {
        /*Normal CommandManager */
        BatchCommandManager BatchCommands { get; }
        ContentCommandManager ContentCommands { get; }
        FilesCommandManager FilesCommands { get; }
        HistoryCommandManager HistoryCommands { get; }
        ModesCommandManager ModesCommands { get; }
        ToolsCommandManager ToolsCommands { get; }
        LayersCommandManager LayersCommands { get; }
        MaskCommandManager MaskCommands { get; }
        ImageCommandManager ImageCommands { get; }
        PanelsVisibiltyCommandManager PanelsVisibilityCommands { get; }
        PresetsCommandManager PresetsCommands { get; }
    }
}
