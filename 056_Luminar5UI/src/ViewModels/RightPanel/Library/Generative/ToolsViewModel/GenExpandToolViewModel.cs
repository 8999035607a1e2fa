/*
 * Generative Expand tool entry whose launch command comes from the gallery command manager.
 */
using Common.Infrastructure.Mediators.CommandManagers;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Generative.ToolsViewModel
{
    public class GenExpandToolViewModel : BaseGenerativeToolViewModel
    {
        private readonly GalleryCommandManager _galleryCommandManager;

        public GenExpandToolViewModel(GalleryCommandManager galleryCommandManager)
        {
            _galleryCommandManager = galleryCommandManager;
        }

        /// <summary>
        /// Wraps NavigateToGenXpandView as a DelegateCommand so that the base class can use it to
        /// launch the tool.
        /// </summary>
        protected override DelegateCommand GetLaunchGenerativeCommand()
        {
            return _galleryCommandManager.NavigateToGenXpandView.ToDelegateCommand();
        }
    }
}
