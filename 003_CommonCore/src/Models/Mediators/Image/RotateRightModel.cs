using Common.Core.Interfaces;
using Common.Infrastructure.Mediators.Base;

namespace Common.Core.Models.Mediators.Image
{
    /// <summary>
    /// Base for the command that turns the current document's image a quarter turn to the right.
    /// Subclasses supply the document; without one the command runs the handler it was given.
    /// </summary>
    public abstract class RotateRightModel : CommandMediator
    {
        protected abstract IImageDocument GetDocument();

        public override void Execute()
        {
            var document = GetDocument();
            if (document == null)
            {
                base.Execute();
                return;
            }

            document.FlipRotateImageService.RotateRight(document);
        }
    }
}
