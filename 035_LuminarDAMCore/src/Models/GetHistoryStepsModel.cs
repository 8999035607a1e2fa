/*
 * Rebuilds an image document's edit history from the catalogue when the image is loaded.
 * LoadHistory turns every stored state of the image into a HistoryStepInfo and finds the one
 * matching the current state. It applies that step to the document and, only on success, gives the
 * whole list to the document's history service. With no stored states it creates a first step and
 * a save checkpoint instead. A step is read from its cached step file when one exists, and from
 * the document's default step otherwise. A debug feature toggle picks the deserializer on each
 * call.
 */
using Common.Core.DataModels.History;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Models.HistoryStep;
using Common.Core.Models.HistoryStep.mipl;
using Common.Core.Services;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Luminar.DAM.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DBCoreWinWrapper;
using System.Threading;
using System.Threading.Tasks;
using Common.Settings.Trace;

namespace Luminar.DAM.Core.Models
{
    internal class GetHistoryStepsModel
    {
        private readonly IDBManager _dbManager;
        private readonly IRenderManager _renderManager;
        private readonly ILayersManager _layersManager;
        private readonly IBrushService _brushService;
        private readonly IUIController _uiController;
        private readonly IDebugSettingsProvider _debugSettingsProvider;

        public GetHistoryStepsModel(
            IDBManager dbManager, 
            IRenderManager renderManager, 
            ILayersManager layersManager,
            IBrushService brushService,
            IUIController uiController,
            IDebugSettingsProvider debugSettingsProvider)
        {
            _dbManager = dbManager.OrThrowIfNull(nameof(dbManager));
            _uiController = uiController.OrThrowIfNull(nameof(uiController));
            _renderManager = renderManager.OrThrowIfNull(nameof(renderManager));
            _layersManager = layersManager.OrThrowIfNull(nameof(layersManager));
            _brushService = brushService.OrThrowIfNull(nameof(brushService));
            _debugSettingsProvider = debugSettingsProvider.OrThrowIfNull(nameof(debugSettingsProvider));
        }

        /// <summary>
        /// Returns true or false for whether the active step was applied, and null when the image
        /// had no stored states.
        /// </summary>
        internal async Task<bool?> LoadHistory<T>(T document,
            IDeserializeSpecific<T> deserializeSpecific, IDAMImageModel model,
            CancellationToken cancellationToken)
            where T : IImageDocument
        {
            var historySteps =
                await GenerateHistorySteps(document, model, cancellationToken).ConfigureAwait(false);
            if (historySteps.Steps.Any())
            {
                // For example, with states A, B, C and current state B, ActiveStepNumber is 1 and
                // B's Guid is applied. If no state matches, index 0 is used.
                string lastGuid = historySteps.Steps[historySteps.ActiveStepNumber].Guid;
                var result = await SetHistoryStep(document, deserializeSpecific, lastGuid, cancellationToken)
                    .ConfigureAwait(false);
                // On failure no history is created from the steps, and false is returned.
                if (result)
                {
                    document.HistoryService.CreateHistory(historySteps.Steps, historySteps.ActiveStepNumber);
                }

                return result;
            }

            // With no stored states the document starts from a single first step and is marked at
            // its save checkpoint.
            document.HistoryService.CreateFirstStep();
            document.SetSaveCheckPoint();
            return null;
        }

        private async Task<bool> SetHistoryStep<T>(T document,
            IDeserializeSpecific<T> deserializeSpecific, string guid, CancellationToken cancellationToken,
            bool canSetDocumentLoading = true) where T : IImageDocument
        {
            // Cancellation is checked before and after building the step file name, so nothing is
            // deserialized after a cancel request.
            cancellationToken.ThrowIfCancellationRequested();
            var potentialStepPath = document.CacheManager.GetNameHistoryStepFile(guid);
            var deserializeHistoryStep = GetDeserializeHistoryStep();

            cancellationToken.ThrowIfCancellationRequested();
            IDeserializeHistoryStepResult result;

            // A state with no cached step file falls back to the document's DefaultStep instead of
            // failing.
            if (File.Exists(potentialStepPath))
            {
                result = await deserializeHistoryStep.SetHistoryStep(document,
                    deserializeSpecific,
                    _renderManager,
                    _layersManager,
                    potentialStepPath,
                    cancellationToken,
                    canSetDocumentLoading).ConfigureAwait(false);
            }
            else
            {
                result = await deserializeHistoryStep.SetHistoryStep(document,
                    deserializeSpecific,
                    _renderManager,
                    _layersManager,
                    document.HistoryService.DefaultStep,
                    cancellationToken,
                    canSetDocumentLoading).ConfigureAwait(false);
            }

            return result.IsSuccess;
        }
        
        /// <summary>
        /// A new deserializer is created each time, and the toggle is read on every call, so a
        /// changed setting applies on the next load.
        /// </summary>
        private IDeserializeHistoryStep GetDeserializeHistoryStep()
        {
            if (_debugSettingsProvider.GetSettings().FeatureToggling.MiplStateManagement)
                return new DeserializeHistoryStepMipl(_uiController, _layersManager,  _brushService);
            return new DeserializeHistoryStep(_uiController, _layersManager, _brushService);
        }

        private async Task<(List<HistoryStepInfo> Steps, int ActiveStepNumber)> GenerateHistorySteps<T>(T document,
            IDAMImageModel image, CancellationToken token) where T : IImageDocument
        {
            // Throws before any database access when no image model is given.
            if (image == null)
                throw new ArgumentNullException(nameof(image));

            // Stays 0 when there is no current state or no stored state has its Guid.
            int currentStepNumber = 0;
            var historySteps = new List<HistoryStepInfo>();
            var currentState = await _dbManager.GetCurrentImageStateAsync(image).ConfigureAwait(false);
            var dbImageStateWrappers = await image.GetImageStatesAsync();
            foreach (var state in dbImageStateWrappers)
            {
                if (state.Guid == currentState?.Guid)
                {
                    // States are appended in list order, so this index is also the step's position
                    // in historySteps.
                    currentStepNumber = dbImageStateWrappers.IndexOf(state);
                }

                // Step infos are built one after another, in state order.
                var stepInfo = await CreateHistoryStepInfoAsync(document, state, token).ConfigureAwait(false);
                historySteps.Add(stepInfo);
            }

            return (historySteps, currentStepNumber);
        }

        private async Task<HistoryStepInfo> CreateHistoryStepInfoAsync<T>(T document, IDBImageStateWrapper state, CancellationToken token)
            where T: IImageDocument
        {
            token.ThrowIfCancellationRequested();
            var stepPath = document.CacheManager.GetNameHistoryStepFile(state.Guid);
            string resourcePath = document.CacheManager.ResourcesPath;
            var resourcesPathStringList = new List<string>();
            // Resources are looked up only for states whose step file exists. Other states get an
            // empty list. A null result from the database leaves the list null.
            if (File.Exists(stepPath))
            {
                var resources = await _dbManager.GetResourcesByHistoryStateIDAsync(state.Id).ConfigureAwait(false);
                // Distinct drops repeated resource entries, and each remaining relative path is
                // rooted at the cache's resources folder.
                resourcesPathStringList = resources?
                                          .Distinct()
                                          .Select(resource => Path.Combine(resourcePath, resource.Path))
                                          .ToList();
            }

            var resourcesInfo = new ResourcesInfo(document.ImagePath, resourcesPathStringList);
            // The stored orientation value is cast directly to the imaging library's orientation
            // enum.
            return new HistoryStepInfo(state.Guid, state.Name, state.Data, resourcesInfo, state.CropInfo,
                (MiplWrapper.ImageOrientationEnum)state.ImageOrientation, state.Hash, false);
        }
    }
}
