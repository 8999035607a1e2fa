/*
 * Tracks which tutorial scenario belongs to the loaded image and keeps its hints placed as the
 * view changes. SetLoadedImage is the entry point: it tears down the previous scenario, loads the
 * one for the tutorial id through TutorialModel, hooks its interface elements and subscribes to
 * four render-manager events that each recompute hint positions, then raises ScenarioChanged.
 * Copying goes through TutorialModel, while update checks, preloaded resources and the folder path
 * go straight to the loader service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics.Special;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar5.EducationCenter.Models;
using Common.Web.Helpers;
using Common.Web.Licensing;
using Unity;
using Luminar.DAM.Core.Managers;
using Common.Infrastructure.Extensions;

namespace Luminar5.EducationCenter.Services
{
    public class TutorialService : ITutorialService
    {
        private readonly IScenarioLoaderService _scenarioLoaderService;
        private readonly TutorialModel _model;
        private readonly IRenderManager _renderManager;
        private readonly ILicenseChecker _licenseChecker;

        public event Action ScenarioFinished;
        public event Action CleanData;

        private bool _isTutorialMode;
        private IScenarioViewModel _currentScenario;

        public bool IsTutorialMode => _isTutorialMode;

        public event Action<IScenarioViewModel> ScenarioChanged;
        /// <summary>
        /// Grid width in pixels below which hints use their compact size.
        /// </summary>
        private readonly double _compactImageGridWidth = 720;

        [InjectionConstructor]
        public TutorialService(IScenarioLoaderService scenarioLoaderService, IRenderManager renderManager, ILicenseChecker licenseChecker)
        {
            _scenarioLoaderService = scenarioLoaderService;
            _model = new TutorialModel(scenarioLoaderService);
            _renderManager = renderManager;
            _licenseChecker = licenseChecker;
        }

        public IEnumerable<IScenarioInfo> CopyImagesToTutorialDirectory(IDAMCatalogPathsProvider catalogPathsProvider)
        {
            return _model.CopyImagesToTutorialDirectory(catalogPathsProvider);
        }

        public void SetLoadedImage(bool isImageTutorial = false, int? tutorialId = null)
        {
            // The lite version never reports tutorial mode, but the scenario below is still set up
            // from isImageTutorial alone.
            _isTutorialMode = isImageTutorial && !_licenseChecker.IsLiteVersion;
            SetCurrentScenario(isImageTutorial, tutorialId);
        }

        public void AddPreloadedResources(ICacheManager cacheManager, IDAMCatalogPathsProvider catalogPathsProvider)
        {
            _scenarioLoaderService.AddPreloadedResources(cacheManager, catalogPathsProvider);
        }

        public bool TutorialUpdateIsNeeded()
        {
            return _scenarioLoaderService.TutorialUpdateIsNeeded();
        }

        public string GetTutorialFolder()
        {
            return _scenarioLoaderService.GetTutorialFolder();
        }

        private void InitCurrentScenario(int? tutorialId)
        {
            _currentScenario = LoadScenario(tutorialId);
            if (_currentScenario != null)
            {
                // Positions are computed once before subscribing, then again on every grid size,
                // scale, position or fit-to-screen change.
                CalculateScenarioPositions();

                _renderManager.ImagesGridSizeChanged += OnImagesGridSizeChanged;
                _renderManager.ScaleChanged += OnScaleChanged;
                _renderManager.PositionChanged += OnPositionChanged;
                _renderManager.FitToScreenScaleChanged += OnFitToScreenScaleChanged;

                SendAnalyticsOpenImage();
                _currentScenario.HookInterfaceElements();
            }
        }

        private void SendAnalyticsOpenImage()
        {
            Analytics.Send(AnalyticsEventsEnum.Gallery_OpenImage, _currentScenario.Name);
        }

        private void OnImagesGridSizeChanged(System.Windows.Size size)
        {
            CalculateScenarioPositions();
        }

        private void OnScaleChanged(double scale)
        {
            CalculateScenarioPositions();
        }

        private void CleanCurrentScenario()
        {
            if (_currentScenario != null)
            {
                // Removes exactly the handlers InitCurrentScenario added, so switching images
                // doesn't stack them.
                _renderManager.ImagesGridSizeChanged -= OnImagesGridSizeChanged;
                _renderManager.ScaleChanged -= OnScaleChanged;
                _renderManager.PositionChanged -= OnPositionChanged;
                _renderManager.FitToScreenScaleChanged -= OnFitToScreenScaleChanged;

                _currentScenario.UnHookInterfaceElements();
            }

            _currentScenario = null;
        }

        private void OnFitToScreenScaleChanged(double scale)
        {
            CalculateScenarioPositions();
        }

        private void OnPositionChanged(System.Windows.Point point)
        {
            CalculateScenarioPositions();
        }

        private void CalculateScenarioPositions()
        {
            var hints = _currentScenario?.Hints.OrEmptyIfNull().ToList();
            // A 700-pixel grid is compact, while 720 is not.
            var useCompactSize = _renderManager.ImageState.ImageStateInfo.ImagesGridSize.Width < _compactImageGridWidth;

            // The compact flag is set on every hint first, so each position is computed with the
            // new size.
            hints.ForEach(hint => hint.SetUseCompactSize(useCompactSize));
            hints.ForEach(hint => hint.CalculatePosition());
        }

        private void RaiseScenarioChanged(IScenarioViewModel scenarioModel)
        {
            ScenarioChanged?.Invoke(scenarioModel);
        }

        private void SetCurrentScenario(bool isTutorialMode, int? tutorialId)
        {
            // Always cleaned first, so a non-tutorial image leaves no scenario active.
            CleanCurrentScenario();

            if (isTutorialMode)
            {
                InitCurrentScenario(tutorialId);
            }

            // Raised every time, with null when the image isn't a tutorial or no scenario is
            // loaded for its id.
            RaiseScenarioChanged(_currentScenario);
        }

        private IScenarioViewModel LoadScenario(int? tutorialId)
        {
            return _model.LoadScenario(tutorialId);
        }
    }
}
