using Common.Infrastructure.Mediators.Base;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.Mediators
{
    /// <summary>
    /// The commands on the attributes of the catalogue's images: they act on the gallery's
    /// selected images.
    /// </summary>
    public class AttributesCommandManager
    {
        public ParametricCommandMediator<int> SetRating { get; } = new ParametricCommandMediator<int>();
        public ParametricCommandMediator<ImageFlagType> SetFlag { get; } = new ParametricCommandMediator<ImageFlagType>();
        public ParametricCommandMediator<ImageColorType> SetColor { get; } = new ParametricCommandMediator<ImageColorType>();

        public CommandMediator MoveToTrash { get; } = new CommandMediator();
        public CommandMediator DeleteFromTrash { get; } = new CommandMediator();
        public CommandMediator RecoverFromTrash { get; } = new CommandMediator();
        public CommandMediator DeleteFromLostEdits { get; } = new CommandMediator();
        public CommandMediator ShowInExplorer { get; } = new CommandMediator();
        public CommandMediator CreateVirtualCopyCommand { get; } = new CommandMediator();
        public CommandMediator LocateImageWithNewFolder { get; } = new CommandMediator();
    }
}
