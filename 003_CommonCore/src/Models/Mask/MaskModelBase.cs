using Common.Core.Interfaces;
using Common.Infrastructure.Mediators.Base;

namespace Common.Core.Models.Mask
{
    /// <summary>
    /// Base of the mask commands: each acts on the mask of the current document's current layout
    /// through the document's masks service, and can run only while there is one.
    /// </summary>
    public abstract class MaskModelBase : CommandMediator
    {
        protected abstract IImageDocument GetCurrentDocument();

        /// <summary>
        /// Joins the command to the document that is current when it runs; subclasses call it once
        /// their document source is set.
        /// </summary>
        protected void Init()
        {
            ActionExecute = () =>
            {
                var document = GetCurrentDocument();
                Apply(document, document.CurrentLayout.ID);
            };
            FunctionCanExecute = () =>
            {
                var document = GetCurrentDocument();
                return document?.MasksService != null && document.CurrentLayout != null && CanApply(document);
            };
        }

        protected abstract void Apply(IImageDocument document, uint idLayout);

        protected virtual bool CanApply(IImageDocument document)
        {
            return true;
        }
    }
}
