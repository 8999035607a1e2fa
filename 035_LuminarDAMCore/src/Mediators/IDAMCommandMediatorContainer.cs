using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.CommandManagers;

namespace Luminar.DAM.Core.Mediators
{
    /// <summary>
    /// The catalogue's command managers, shared by the menus, shortcuts and panels that raise the
    /// commands and the models that handle them.
    /// </summary>
    public interface IDAMCommandMediatorContainer
    {
        AttributesCommandManager AttributesCommands { get; }

        CloudCommandManager CloudCommands { get; }

        NodeCommandManager NodeCommands { get; }

        GalleryCommandManager GalleryCommands { get; }

        DAMFilesCommandManager DamFilesCommands { get; }

        DAMHistoryCommandManager DamHistoryCommands { get; }

        /// <summary>
        /// The image view's and the presets list's commands, which the program has once.
        /// </summary>
        ContentCommandManager ContentCommands { get; }

        PresetsCommandManager PresetsCommands { get; }
    }
}
