using Common.Core.Interfaces;
using Common.Infrastructure.Mediators.Base;

namespace Common.Core.Models.Mediators.Image
{
    /// <summary>
    /// Base for the command that takes back every turn and mirroring of the current document's image.
    /// Subclasses supply the document; without one the command does nothing.
    /// </summary>
    public abstract class ResetFlipRotateModel : CommandMediator
    {
        protected abstract IImageDocument GetCurrentDocument();

        public override void Execute()
        {
            var document = GetCurrentDocument();
            document?.FlipRotateImageService.ResetFlipRotate(document);
        }
    }
}
