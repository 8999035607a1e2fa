/*
 * Holds one command mediator per attribute or file action on catalogue images, so that the parts
 * that raise a command and the parts that carry it out meet through one shared instance. The typed
 * mediators carry the value to apply, such as a rating, flag or colour, while the plain ones carry
 * none. Each mediator is created once with its holder, and its property never changes.
 */
using Common.Infrastructure.Mediators.Base;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.DAM.Core.Models;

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

        /// <summary>
        /// Rate or flag one image, whether or not it is selected.
        /// </summary>
        public ParametricCommandMediator<(IDAMImageModel Image, int Rating)> SetRatingWithoutSelection { get; } = new ParametricCommandMediator<(IDAMImageModel Image, int Rating)>();
        /// <summary>
        /// Carries the image together with the flag, so the action does not depend on the gallery's
        /// selection.
        /// </summary>
        public ParametricCommandMediator<(IDAMImageModel Image, ImageFlagType Flag)> SetFlagWithoutSelection { get; } = new ParametricCommandMediator<(IDAMImageModel Image, ImageFlagType Flag)>();

        public CommandMediator MoveToTrash { get; } = new CommandMediator();
        public CommandMediator DeleteFromTrash { get; } = new CommandMediator();
        public CommandMediator RecoverFromTrash { get; } = new CommandMediator();
        public CommandMediator DeleteFromLostEdits { get; } = new CommandMediator();
        public CommandMediator ShowInExplorer { get; } = new CommandMediator();
        public CommandMediator CreateVirtualCopyCommand { get; } = new CommandMediator();
        public CommandMediator LocateImageWithNewFolder { get; } = new CommandMediator();
    }
}
