/*
 * Moves the UI into and out of generative mode by sequencing render-manager notifications, gallery
 * navigation and module navigation, with fixed millisecond delays between the steps. Entering
 * waits, then, through the dispatcher, switches to the requested module and notifies the render
 * manager. Exiting waits, signals the return to the gallery, then goes back to the previous
 * module.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Managers;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Gallery.Interfaces;
using System;
using System.Threading.Tasks;

namespace Luminar5.UI.RightPanel

{
    public class GenerativeToolsNavigator : IGenerativeToolsNavigator
    {
        /// <summary>
        /// A 300 ms pause is awaited before either transition begins.
        /// </summary>
        private const int _animationDelay = 300;
        private const int _shortDelay = 100;

        private readonly IGenerativeRenderManager _renderManager;
        private readonly MainContainer _mainContainer;
        private readonly INavigationManager _navigationManager;
        private readonly IDispatcher _dispatcher;

        public GenerativeToolsNavigator(IGenerativeRenderManager renderManager,
            MainContainer mainContainer, INavigationManager navigationManager, IDispatcher dispatcher)
        {
            _renderManager = renderManager;
            _mainContainer = mainContainer;
            _navigationManager = navigationManager;
            _dispatcher = dispatcher;
        }

        public async Task ExitGenerativeModeAsync()
        {
            await Task.Delay(_animationDelay);

            _renderManager.RaiseNavigatedToGallery();
            // With no selected model, this call is skipped, but the module navigation below still
            // runs.
            _mainContainer.SelectedModel?.NavigateToGallery();

            await Task.Delay(_shortDelay);
            await _navigationManager.NavigateToPreviousModuleAsync();
        }

        public async Task NavigateToGenerativeModeAsync(IDAMImageModel imageModel, NavigationToViewEnum mode)
        {
            await Task.Delay(_animationDelay);
            _dispatcher.InvokeIfNecessary(() =>
            {
                // This task is not awaited, so the render manager is notified without waiting for
                // the module switch to finish.
                _navigationManager.NavigateToModuleAsync(mode);
                _renderManager.OnNavigatedFromGallery();
            });
        }
    }
}
