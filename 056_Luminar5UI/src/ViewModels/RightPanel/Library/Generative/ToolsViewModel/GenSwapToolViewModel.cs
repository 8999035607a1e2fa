/*
 * Generative Swap tool entry whose launch command comes from the gallery command manager.
 */
using Common.Infrastructure.Mediators.CommandManagers;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Generative.ToolsViewModel
{
    public class GenSwapToolViewModel : BaseGenerativeToolViewModel
    {
        private readonly GalleryCommandManager _galleryCommandManager;

        public GenSwapToolViewModel(GalleryCommandManager galleryCommandManager)
        {
            _galleryCommandManager = galleryCommandManager;
        }

        /// <summary>
        /// Wraps NavigateToGenSwapView as a DelegateCommand so that the base class can use it to
        /// launch the tool.
        /// </summary>
        protected override DelegateCommand GetLaunchGenerativeCommand()
        {
            return _galleryCommandManager.NavigateToGenSwapView.ToDelegateCommand();
        }
    }
}
