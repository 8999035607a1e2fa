using Common.Core.Interfaces;
using Common.Infrastructure.Mediators.Base;

namespace Common.Core.Models.Mediators.Image
{
    /// <summary>
    /// Base for the command that mirrors the current document's image left to right. Subclasses supply
    /// the document; without one the command runs the handler it was given.
    /// </summary>
    public abstract class FlipHorizontalModel : CommandMediator
    {
        protected abstract IImageDocument GetCurrentDocument();

        public override void Execute()
        {
            var document = GetCurrentDocument();
            if (document == null)
            {
                base.Execute();
                return;
            }

            document.FlipRotateImageService.FlipHorizontal(document);
        }
    }
}
