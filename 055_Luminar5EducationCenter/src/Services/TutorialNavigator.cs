/*
 * Opens a tutorial image and shows one of its hints on request. OpenTutorialImageAndHintAsync
 * collapses the last expanded instrument, then either runs the hint at once when the current
 * composer already shows that tutorial image, or selects and opens the image through the gallery
 * and file commands and waits for the next composer change to run it. A hint is found by index in
 * the scenario the loader service returns for the image id, and its element step is navigated to
 * through the dispatcher.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Mediators;
using Common.Core.Interfaces.Instruments;
using Luminar.DAM.Core.Managers;
using Unity;

namespace Luminar5.EducationCenter.Services
{
    public class TutorialNavigator : ITutorialNavigator
    {
        private readonly ICommonCommandMediatorContainer _container;
        private readonly IScenarioLoaderService _scenarioLoaderService;
        private readonly IInstrumentCollapser _instrumentCollapser;
        private readonly IImageComposerStorage _composerStorage;
        private readonly IDispatcher _dispatcher;
        private readonly MainContainer _mainContainer;
        private readonly GalleryManager _galleryManager;
        private readonly IRightPanelNavigationModel _rightPanelNavigationModel;

        public TutorialNavigator(
            IDispatcher dispatcher,
            MainContainer mainContainer,
            GalleryManager galleryManager,
            IRightPanelNavigationModel rightPanelNavigationModel,
            IScenarioLoaderService scenarioLoaderService,
            IInstrumentCollapser instrumentCollapser,
            IImageComposerStorage composerStorage)
        {
            _dispatcher = dispatcher;
            _mainContainer = mainContainer;
            _galleryManager = galleryManager;
            _rightPanelNavigationModel = rightPanelNavigationModel;
            _scenarioLoaderService = scenarioLoaderService;
            _instrumentCollapser = instrumentCollapser;
            _composerStorage = composerStorage;

            // The command mediator comes from the shared singleton, not from injection.
            _container = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
        }

        public async Task OpenTutorialImageAndHintAsync(int? imageTutorialId, int? hintId)
        {
            // A null image id does nothing, even when a hint id is given.
            if (imageTutorialId.HasValue)
            {
                await _instrumentCollapser.CollapseLastExpandedAsync(null);
                // Same tutorial image already loaded: it isn't reopened, and a null hint id leaves
                // the view as is.
                if (_composerStorage.CurrentImageComposer?.TutorialId == imageTutorialId)
                {
                    if (hintId != null)
                    {
                        ExecuteHint(imageTutorialId, hintId.Value);
                    }
                }
                else
                {
                    OpenNewTutorialImage(imageTutorialId, hintId);
                }
            }
        }

        private void OpenNewTutorialImage(int? imageTutorialId, int? hintId)
        {
            _mainContainer.Current.NodeManager.NodeNavigator.SetTutorialAsCurrentNode();
            _galleryManager.SelectTutorialImageById(imageTutorialId.Value);
            // Open the tutorial image
            _container.FilesCommands.Open.ActionExecute?.Invoke();
            _rightPanelNavigationModel.SetView(NavigationToViewRightPanelEnum.InstrumentList);
            // Execute the hint after the image is loaded
            if (hintId.HasValue)
            {
                // Declared as null first so the lambda can refer to itself to unsubscribe.
                Action<IImageComposer> composerChangedHandler = null;
                composerChangedHandler = (composer) =>
                {
                    // Runs once, on the next composer change of any kind, using that composer's
                    // tutorial id; a null composer or id shows no hint.
                    ExecuteHint(composer?.TutorialId, hintId.Value);

                    // Unsubscribe
                    _composerStorage.ComposerChanged -= composerChangedHandler;
                };

                _composerStorage.ComposerChanged += composerChangedHandler;
            }
        }

        private void ExecuteHint(int? imageId, int hintId)
        {
            if (imageId != null)
            {
                try
                {
                    var scenario = _scenarioLoaderService.GetScenarioById(imageId.Value);
                    if (scenario != null)
                    {
                        // Hint ids index into the list and an id past the end falls back to the
                        // first hint, so with 3 hints id 1 gives the second and id 5 the first; a
                        // null list yields no hint.
                        var hint = hintId < scenario.Hints?.Count
                            ? scenario.Hints?.ElementAt(hintId)
                            : scenario.Hints?.FirstOrDefault();
                        // Navigation goes through the dispatcher; a missing hint or step is
                        // skipped.
                        _dispatcher.Invoke(() => { hint?.ElementStep?.NavigateTo(); });
                    }
                }
                catch (Exception e)
                {
                    // Errors are logged with the message only and not rethrown.
                    Log.Error($"Error executing hint {hintId} for image {imageId}. {e.Message}");
                }
            }
        }
    }
}
