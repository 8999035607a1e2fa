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
    }
}
