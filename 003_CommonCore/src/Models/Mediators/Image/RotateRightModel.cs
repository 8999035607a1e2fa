using Common.Core.Interfaces;
using Common.Infrastructure.Mediators.Base;

namespace Common.Core.Models.Mediators.Image
{
    /// <summary>
    /// Base for the command that turns the current document's image a quarter turn to the right. Subclasses
    /// supply the document; without one the command does nothing.
    /// </summary>
    public abstract class RotateRightModel : CommandMediator
    {
        protected abstract IImageDocument GetDocument();

        public override void Execute()
        {
            var document = GetDocument();
            document?.FlipRotateImageService.RotateRight(document);
        }
    }
}
