/*
 * Decides whether the tutorial overlay is shown and exposes the active scenario for binding. The
 * constructor subscribes to the tutorial service, composer storage, license checker and navigation
 * events. Composer initialization and license changes recompute visibility from the current
 * module, while navigation recomputes it from the target view. Before recomputing, the tutorial
 * service learns whether the open image is a tutorial image, but only when that image is the
 * selected model. Cleaning a composer reports no loaded image, and the overlay needs tutorial mode
 * plus one of three editor views.
 */
using Luminar.DAM.Core.Interfaces.Tutorial;
using System;
using System.Windows;
using Prism.Events;
using Luminar.DAM.Core.Containers;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Enums;
using ComposerType = Common.Infrastructure.ImageProcessing.Composer.IImageComposer;
using Common.Infrastructure.ImageProcessing;
using Common.Web.Licensing;
using Common.Infrastructure.Logics;
using Common.MVVM;

namespace Luminar5.EducationCenter.ViewModels
{
    public class TutorialViewModel : ObservableItem
    {
        private readonly MainContainer _mainContainer;

        private readonly ITutorialService _tutorialService;

        private readonly IEventAggregator _eventAggregator;

        private readonly IImageComposerStorage _imageComposerStorage;

        private bool _isTutorialVisible;

        private IScenarioViewModel _scenarioViewModel;

        public IScenarioViewModel ScenarioViewModel
        {
            get => _scenarioViewModel;
            // Only OnScenarioChanged assigns this, so the bound scenario always follows the
            // tutorial service's ScenarioChanged event.
            private set => SetProperty(ref _scenarioViewModel, value);
        }

        public bool IsTutorialVisible
        {
            get => _isTutorialVisible;
            set => SetProperty(ref _isTutorialVisible, value);
        }

        public TutorialViewModel(ITutorialService tutorialService, IEventAggregator eventAggregator, 
            IImageComposerStorage imageComposerStorage, ILicenseChecker licenseChecker, 
            MainContainer mainContainer)
        {
            _mainContainer = mainContainer;
            _tutorialService = tutorialService;
            _eventAggregator = eventAggregator;
            _imageComposerStorage = imageComposerStorage;

            _tutorialService.ScenarioChanged += OnScenarioChanged;
            imageComposerStorage.ComposerInit += OnComposerInit;
            imageComposerStorage.ComposerCleaning += OnComposerCleaning;
            licenseChecker.IsLiteVersionChanged += OnLiteVersionChanged;
            // Handlers run on the UI thread because IsTutorialVisible is bound to the view;
            // passing false as keepSubscriberReferenceAlive makes Prism hold this view model only
            // weakly.
            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModuleChanged, ThreadOption.UIThread, false);
        }

        private void OnLiteVersionChanged(bool isLiteVersion)
        {
            UpdateTutorialVisibility();
        }

        private void OnComposerCleaning(ComposerType imageComposer)
        {
            // Reporting false with a null id clears the service's loaded-tutorial-image state when
            // the composer is torn down.
            _tutorialService.SetLoadedImage(false, null);
        }

        private void OnComposerInit(bool isRaw)
        {
            UpdateTutorialVisibility();
        }

        private void UpdateTutorialVisibility()
        {
            ComposerType? imageComposer = _imageComposerStorage.CurrentImageComposer;

            if (imageComposer != null)
            {
                var currentImageId = _imageComposerStorage.CurrentImageComposer?.ImageGuid;
                // A composer holding an image other than the selected model does not update the
                // service, so the previously reported tutorial state stays in place.
                if (currentImageId == _mainContainer.SelectedModel?.Guid)
                {
                    _tutorialService.SetLoadedImage(imageComposer.IsImageTutorial, imageComposer.TutorialId);
                }
            }

            // Visibility is recomputed even without a composer, using the module NavigationManager
            // reports as current rather than a navigation target.
            ChangeTutorialVisibility(NavigationManager.Instance.GetCurrentModule());
        }

        private void OnNavigationToModuleChanged(NavigationToViewEnum view)
        {
            ChangeTutorialVisibility(view);
        }

        private void ChangeTutorialVisibility(NavigationToViewEnum view)
        {
            IsTutorialVisible = GetIsTutorialVisible(view);
        }

        private void OnScenarioChanged(IScenarioViewModel scenarioViewModel)
        {
            ScenarioViewModel = scenarioViewModel;
        }

        private bool GetIsTutorialVisible(NavigationToViewEnum view)
        {
            // Tutorial mode is checked first, so outside it the overlay stays hidden in every
            // view; for example, Develop with IsTutorialMode false gives false.
            if (_tutorialService.IsTutorialMode == false)
            {
                return false;
            }

            // The editor's image view is shown as SingleImageEdit, and as Develop by the tools.
            if (view is NavigationToViewEnum.ImageEditorView or NavigationToViewEnum.SingleImageEdit or NavigationToViewEnum.Develop)
            {
                return true;
            }

            return false;
        }
    }
}
