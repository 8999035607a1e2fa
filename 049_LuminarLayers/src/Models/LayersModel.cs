/*
 * Connects the layers panel to the current image document and the app-wide Prism event aggregator.
 * The constructor calls Init. Init subscribes to document, layer, layout, mask and navigation
 * events, all delivered on the UI thread, and points the shared merge and stamp commands at this
 * model. Until a NewDocumentCreated event supplies a document, the operation methods return
 * without acting. Each incoming aggregator event is re-raised as a plain .NET event for the view
 * layer. Edits go to the document's layers service with the document's cancellation token, and
 * cancellation is swallowed. Long merges and mask creation show a blocking progress indicator for
 * their duration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Common.Core.DataModels.Parameters;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Infrastructure;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.FiltersCommandEvents;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.LoadImage.Models;
using Common.Localizer.Helpers;
using MiplWrapper;
using Prism.Events;

namespace Luminar.Layers.Models
{
    public class LayersModel
    {
        /// <summary>
        /// True while the current module is the luminosity, red-eye or retouch mask module. It is
        /// set in Init and on every navigation event. While it is true, removing any layer or
        /// selecting the base layer navigates back to Correct.
        /// </summary>
        public bool IsBrushMode { get; set; }

        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Always taken from the document in OnNewDocumentCreated, so the service and _document are
        /// replaced together. A null here makes the operation methods return early.
        /// </summary>
        private ILayersService _layersService;

        private IImageDocument _document;

        /// <summary>
        /// Raised each time a new document arrives, including a null one, before
        /// CurrentLayerChanged.
        /// </summary>
        public event Action LayersUpdated;

        /// <summary>
        /// Carries the id from CreateLuminosityMaskEvent unchanged.
        /// </summary>
        public event Action<uint> CreateLuminosityMask;

        public event Action<ILayer> CurrentLayerChanged;

        public event Action<ILayout> CurrentLayoutChanged;

        /// <summary>
        /// The second argument is the id of the layer after which the new layer was placed.
        /// </summary>
        public event Action<Common.Core.Interfaces.ILayer, uint> LayerAdded;

        public event Action<uint> LayerRemoved;

        /// <summary>
        /// The moved layer's id comes first, then the id of the layer it was moved over.
        /// </summary>
        public event Action<uint, uint> LayerMoved;

        public event Action<uint, double> LayerOpacityChanged;

        public event Action<uint, MiplBlendMode> LayerBlendModeChanged;

        public event Action<uint, LayerEnabledEnum> LayerEnabledChanged;

        /// <summary>
        /// Carries the layer id and the mask image from the mask-changed event.
        /// </summary>
        public event Action<uint, BitmapSource> LayerMaskChanged;

        public event Action<uint> LayerPreviewImageChanged;

        public event Action BrushModeChanged;

        /// <summary>
        /// Init runs here, so subscriptions and command wiring exist as soon as the model does, but
        /// there is no document until NewDocumentCreated arrives.
        /// </summary>
        public LayersModel()
            :base()
        {
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            Init();
        }

        /// <summary>
        /// Returns a new list of the document's layers without those flagged IsHidden, in document
        /// order. With no document or no layer collection it returns an empty list, never null.
        /// </summary>
        public IEnumerable<ILayer> GetLayers()
        {
            var result = new List<ILayer>();

            var layers = _document?.Layers;

            if (layers == null)
            {
                return result;
            }
            result = new List<ILayer>(layers.Where((x) => !x.IsHidden).ToList());
            return result;
        }

        /// <summary>
        /// The service is asked to switch only when the id differs from the current layer's.
        /// Reselecting the current layer makes no call, while a document with no current layer
        /// always gets one.
        /// </summary>
        public void SetCurrentLayer(uint layerID)
        {
            if (_document == null || _layersService == null)
            {
                return;
            }

            var layer = _document.CurrentLayer;

            if (layer == null || layer.ID != layerID)
            {
                _layersService.SetCurrentLayer(_document, layerID, _document.CancellationToken);
            }
        }

        /// <summary>
        /// Same guard as SetCurrentLayer, but compared with CurrentLayout's ID. The service call
        /// here takes no cancellation token.
        /// </summary>
        public void SetCurrentLayout(uint layerID)
        {
            if (_document == null || _layersService == null)
            {
                return;
            }

            var layout = _document.CurrentLayout;

            if (layout == null || layout.ID != layerID)
            {
                _layersService.SetCurrentLayout(_document, layerID);
            }
        }

        public void ChangeLayerEnabled(uint layerID)
        {
            try
            {
                if (_document == null || _layersService == null)
                {
                    return;
                }

                _layersService.ChangeLayerEnabled(_document, layerID, _document.CancellationToken);
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// Commits an opacity through SetLayerOpacity with the document's token, while
        /// PreviewSetOpacity sends an interim value without one.
        /// </summary>
        public void SetOpacity(uint layerID, double opacity)
        {
            try
            {
                if (_document == null || _layersService == null)
                {
                    return;
                }

                _layersService?.SetLayerOpacity(_document, layerID, opacity, _document.CancellationToken);
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// No token and no catch here, so any exception from PreviewUpdateOpacity reaches the
        /// caller.
        /// </summary>
        public void PreviewSetOpacity(uint layerID, double opacity)
        {
            if (_document == null || _layersService == null)
            {
                return;
            }

            _layersService.PreviewUpdateOpacity(_document, layerID, opacity);
        }

        public void SetBlendMode(uint layerID, MiplBlendMode blendMode)
        {
            try
            {
                if (_document == null || _layersService == null)
                {
                    return;
                }

                _layersService.SetBlendMode(_document, layerID, blendMode, _document.CancellationToken);
            }
            catch (OperationCanceledException) { }
        }

        public void PreviewBlendMode(uint layerID, MiplBlendMode blendMode)
        {
            if (_document == null || _layersService == null)
            {
                return;
            }

            _layersService.PreviewBlendMode(_document, layerID, blendMode);
        }

        /// <summary>
        /// Hands the given mode back to the service after PreviewBlendMode.
        /// </summary>
        public void ReturnBlendModeAfterPreview(uint layerID, MiplBlendMode blendMode)
        {
            if (_document == null || _layersService == null)
            {
                return;
            }

            _layersService.ReturnBlendModeAfterPreview(_document, layerID, blendMode);
        }

        /// <summary>
        /// The new adjustment layer is placed after the current layer.
        /// </summary>
        public void AddAdjustmentLayer()
        {
            try
            {
                if (_document == null || _layersService == null)
                {
                    return;
                }
                _layersService.AddAdjustmentLayerAfterCurrent(_document, _document.CancellationToken);
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// Loading and adding run on a thread-pool task that nothing awaits, so this returns before
        /// the layer exists. The catch here covers only the synchronous guard.
        /// </summary>
        public void AddImageLayer(string pathToFile)
        {
            try
            {
                if (_document == null || _layersService == null)
                {
                    return;
                }

                Task.Run(() =>
                {
                    var textureLoader = new TextureLoader();
                    // The file is loaded with the document's cancellation token.
                    textureLoader.LoadImage(pathToFile, _document.CancellationToken, false, true);

                    // If the loader leaves Image null, the task ends without adding a layer.
                    if (textureLoader.Image == null)
                    {
                        return;
                    }

                    // Checked again because the load ran on another thread, and
                    // OnNewDocumentCreated may have replaced or cleared both fields meanwhile.
                    if (_document == null || _layersService == null)
                    {
                        return;
                    }

                    // The layer is named after the file name alone and also receives the full
                    // path. For example, photos/sky.png gives the name sky.png.
                    _layersService.AddImageLayerAfterCurrent(_document, textureLoader.Image, System.IO.Path.GetFileName(pathToFile), pathToFile, _document.CancellationToken, true);
                });
            }
            catch (OperationCanceledException) { }
        }

        public void AddCopyLayer()
        {
            try
            {
                if (_document == null || _layersService == null)
                {
                    return;
                }

                // Copying runs on a thread-pool task that is not awaited, so a cancellation inside
                // it is not caught by this method.
                Task.Run(() =>
                {
                    _layersService.AddCopyLayerAfterCurrent(_document, _document.CancellationToken, true);
                });
            }
            catch (OperationCanceledException) { }
        }

        public void RemoveLayer(uint layerID)
        {
            try
            {
                if (_document == null || _layersService == null)
                {
                    return;
                }
                // Whether the current layer moves after a removal is left to the service. The
                // model only re-raises the LayerRemoved event that follows.
                _layersService.RemoveLayer(_document, layerID, _document.CancellationToken);
            }
            catch (OperationCanceledException) { }
        }

        public void MoveLayer(uint layerID, uint moveOverLayerID)
        {
            try
            {
                if (_document == null || _layersService == null)
                {
                    return;
                }

                _layersService.MoveLayer(_document, layerID, moveOverLayerID, _document.CancellationToken);
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// Publishes CreateNewPreset with no payload; building the preset is left to its
        /// subscribers.
        /// </summary>
        public void CreatePreset()
        {
            _eventAggregator.GetEvent<Common.Infrastructure.Events.FiltersCommandEvents.CreateNewPreset>().Publish();
        }

        /// <summary>
        /// Returns null when the document, current layer, filter group or filter list is missing.
        /// Otherwise it returns true if any filter is not hidden, and false for an empty list or
        /// all hidden filters.
        /// </summary>
        public bool? CanCreatePreset()
        {
            return _document?.CurrentLayer?.FiltersGroup?.Filters?.Any(x => !x.IsHidden);
        }

        public void ResetAllFilters()
        {
            _eventAggregator.GetEvent<Common.Infrastructure.Events.FiltersCommandEvents.ResetAll>().Publish();
        }

        /// <summary>
        /// Navigation to Correct is requested before DeleteAll is published. When Correct is
        /// already current, no navigation is requested.
        /// </summary>
        public void DeleteAllFilters()
        {
            if (!NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Correct))
            {
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Correct);
            }
            _eventAggregator.GetEvent<Common.Infrastructure.Events.FiltersCommandEvents.DeleteAll>().Publish();
        }

        /// <summary>
        /// The progress indicator is hidden on every path, including the early return with no
        /// document.
        /// </summary>
        public async Task AddLuminosityMaskToLayerAsync(uint layerId)
        {
            RaiseShowProgress(TranslatorExtension.Translate("Creating Luminosity Mask"));

            try
            {
                if (_document == null || _layersService == null)
                {
                    return;
                }

                // Unlike the merge methods this returns a Task, so a caller can await completion
                // and the progress indicator is hidden by then.
                await _layersService.SetLuminosityMaskAsync(_document, layerId, _document.CancellationToken);
            }
            catch (OperationCanceledException) { }
            finally
            {
                RaiseHideProgress();
            }
        }

        /// <summary>
        /// async void, used as the MergeAll command action: callers cannot await it or observe
        /// exceptions other than the cancellation caught here.
        /// </summary>
        public async void MergeAllLayers()
        {
            RaiseShowProgress(TranslatorExtension.Translate("Merging..."));

            try
            {
                // Returning here still hides the progress, as in the luminosity mask method.
                if (_document == null || _layersService == null)
                {
                    return;
                }
                // false asks the service to merge all layers; MergeVisibleLayers passes true.
                await _layersService.MergeLayersAsync(_document, false, _document.CancellationToken);
            }
            catch (OperationCanceledException) { }
            finally
            {
                RaiseHideProgress();
            }
        }

        /// <summary>
        /// Same flow as MergeAllLayers, but passes true to MergeLayersAsync.
        /// </summary>
        public async void MergeVisibleLayers()
        {
            RaiseShowProgress(TranslatorExtension.Translate("Merging..."));

            try
            {
                if (_document == null || _layersService == null)
                {
                    return;
                }
                await _layersService.MergeLayersAsync(_document, true, _document.CancellationToken);
            }
            catch (OperationCanceledException) { }
            finally
            {
                RaiseHideProgress();
            }
        }

        /// <summary>
        /// Needs more than one layer and a current layer that is not the base layer. Three layers
        /// with a non-base layer current gives true. Any count with the base layer current gives
        /// false, as does one layer. With no document the count falls back to 0, so the result is
        /// false.
        /// </summary>
        public bool CanMergeAllLayers()
        {
            return !(_document?.CurrentLayer?.IsBaseLayer == true) && (_document?.Layers?.Count ?? 0) > 1;
        }

        /// <summary>
        /// Counts only layers whose LayerEnabled is Normal. Two Normal layers and one other give 2,
        /// so true; no document counts as 0 and gives false.
        /// </summary>
        public bool CanMergeVisibleLayers()
        {
            return (_document?.Layers?.Count(x => x.LayerEnabled == LayerEnabledEnum.Normal) ?? 0) > 1;
        }

        /// <summary>
        /// False when no service is known; otherwise the service decides for the current document.
        /// </summary>
        public bool CanAddNewLayer()
        {
            return _layersService?.CanAddNewLayer(_document) ?? false;
        }

        /// <summary>
        /// Brush mode is first taken from the module current at construction, so the flag is set
        /// before any navigation event arrives.
        /// </summary>
        private void Init()
        {
            var currentModule = NavigationManager.Instance.GetCurrentModule();
            IsBrushMode = currentModule == NavigationToViewEnum.LuminosityMask ||
                          currentModule == NavigationToViewEnum.RedEyeMask ||
                          currentModule == NavigationToViewEnum.RetouchMask;

            // Every subscription delivers on the UI thread and passes false for
            // keepSubscriberReferenceAlive, so Prism keeps only a weak reference to this model's
            // handlers.
            _eventAggregator.GetEvent<NewDocumentCreated>().Subscribe(OnNewDocumentCreated, ThreadOption.UIThread, false);
            _eventAggregator.GetEvent<CurrentLayerChanged>().Subscribe(OnCurrentLayerChanged, ThreadOption.UIThread, false);
            _eventAggregator.GetEvent<CurrentLayoutChanged>().Subscribe(OnCurrentLayoutChanged, ThreadOption.UIThread, false);
            _eventAggregator.GetEvent<LayerAdded>().Subscribe(OnLayerAdded, ThreadOption.UIThread, false);
            _eventAggregator.GetEvent<LayerRemoved>().Subscribe(OnLayerRemoved, ThreadOption.UIThread, false);
            _eventAggregator.GetEvent<LayerMoved>().Subscribe(OnLayerMoved, ThreadOption.UIThread, false);
            _eventAggregator.GetEvent<LayerBlendModeChanged>().Subscribe(OnLayerBlendModeChanged, ThreadOption.UIThread, false);
            _eventAggregator.GetEvent<LayerOpacityChanged>().Subscribe(OnLayerOpacityChanged, ThreadOption.UIThread, false);
            _eventAggregator.GetEvent<LayerEnabledChanged>().Subscribe(OnLayerEnabledChanged, ThreadOption.UIThread, false);
            _eventAggregator.GetEvent<LayerMaskChanged>().Subscribe(OnLayerMaskChanged, ThreadOption.UIThread, false);
            _eventAggregator.GetEvent<LayerPreviewImageChanged>().Subscribe(OnLayerPreviewImageChanged, ThreadOption.UIThread, false);
            _eventAggregator.GetEvent<CreateLuminosityMaskEvent>().Subscribe(OnCreateLuminosityMask, ThreadOption.UIThread, false);
            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModule, ThreadOption.UIThread, false);

            // The shared merge and stamp commands get this instance's methods as their execute
            // actions and their can-execute checks.
            LayersCommandManager layersManager = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().LayersCommands;
            layersManager.MergeAll.ActionExecute = MergeAllLayers;
            layersManager.MergeVisible.ActionExecute = MergeVisibleLayers;
            layersManager.AddStamped.ActionExecute = AddStampedLayer;

            layersManager.MergeAll.FunctionCanExecute = CanMergeAllLayers;
            layersManager.MergeVisible.FunctionCanExecute = CanMergeVisibleLayers;
            layersManager.AddStamped.FunctionCanExecute = CanAddStampedLayer;
        }

        /// <summary>
        /// A null document clears both fields, and LayersUpdated is still raised so views can
        /// refresh to empty. CurrentLayerChanged follows only when a document with a service is
        /// present.
        /// </summary>
        private void OnNewDocumentCreated(IImageDocument document)
        {
            _document = document;
            _layersService = _document?.LayersService;

            RaiseLayersUpdated();

            if (document != null && _layersService != null)
            {
                RaiseCurrentLayerChanged(document.CurrentLayer);
            }
        }

        private void OnCurrentLayerChanged(ILayer layer)
        {
            RaiseCurrentLayerChanged(layer);

            // In a brush module, making the base layer current sends navigation back to Correct,
            // after subscribers have seen the change.
            if (IsBrushMode && layer.IsBaseLayer)
            {
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Correct);
            }
        }

        private void OnCurrentLayoutChanged(ILayout layout)
        {
            RaiseCurrentLayoutChanged(layout);
        }

        private void OnLayerAdded(LayerAddedParameters parameters)
        {
            RaiseLayerAdded(parameters);
        }

        private void OnLayerRemoved(uint removedLayerID)
        {
            RaiseLayerRemoved(removedLayerID);

            // In a brush module any removal navigates back to Correct, whichever layer was
            // removed.
            if (IsBrushMode)
            {
                NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Correct);
            }
        }

        private void OnLayerMoved(LayerMovedParameters parameters)
        {
            RaiseLayerMoved(parameters.MovedLayerID, parameters.MovedOverLayerID);
        }

        private void OnLayerMaskChanged(MaskChangedParameters parameters)
        {
            RaiseLayerMaskChanged(parameters.IdLayer, parameters.Image);
        }
        private void OnLayerPreviewImageChanged(uint uid)
        {
            RaiseLayerPreviewImageChanged(uid);
        }
        /// <summary>
        /// The event carries the whole layer, but subscribers receive only its ID and its
        /// LayerEnabled value.
        /// </summary>
        private void OnLayerEnabledChanged(ILayer layer)
        {
            RaiseLayerEnabledChanged(layer, layer.LayerEnabled);
        }
        private void OnLayerBlendModeChanged(LayerBlendModeChangedParameters parameters)
        {
            RaiseLayerBlendModeChanged(parameters.Layer, parameters.BlendMode);
        }
        private void OnLayerOpacityChanged(LayerOpacityChangedParameters parameters)
        {
            RaiseLayerOpacityChanged(parameters.Layer, parameters.Opacity);
        }
        /// <summary>
        /// Recomputes brush mode from the same three modules as Init and always raises
        /// BrushModeChanged, even when the value did not change.
        /// </summary>
        private void OnNavigationToModule(NavigationToViewEnum currentView)
        {
            IsBrushMode = currentView == NavigationToViewEnum.LuminosityMask ||
                          currentView == NavigationToViewEnum.RedEyeMask ||
                          currentView == NavigationToViewEnum.RetouchMask;

            RaiseIsBrushModeChanged();
        }

        private void RaiseLayersUpdated()
        {
            LayersUpdated?.Invoke();
        }

        private void RaiseCurrentLayerChanged(ILayer layer)
        {
            CurrentLayerChanged?.Invoke(layer);
        }

        private void RaiseCurrentLayoutChanged(ILayout layout)
        {
            CurrentLayoutChanged?.Invoke(layout);
        }

        /// <summary>
        /// A null payload raises nothing.
        /// </summary>
        private void RaiseLayerAdded(LayerAddedParameters parameters)
        {
            if (parameters != null)
            {
                LayerAdded?.Invoke(parameters.Layer, parameters.AfterLayerID);
            }
        }

        private void RaiseLayerRemoved(uint removedLayerID)
        {
            LayerRemoved?.Invoke(removedLayerID);
        }

        /// <summary>
        /// The layer is passed whole and reduced to its ID here.
        /// </summary>
        private void RaiseLayerEnabledChanged(ILayer layer, LayerEnabledEnum layerEnabled)
        {
            LayerEnabledChanged?.Invoke(layer.ID, layerEnabled);
        }

        private void RaiseLayerBlendModeChanged(ILayer layer, MiplBlendMode blendMode)
        {
            LayerBlendModeChanged?.Invoke(layer.ID, blendMode);
        }

        private void RaiseLayerOpacityChanged(ILayer layer, double opacity)
        {
            LayerOpacityChanged?.Invoke(layer.ID, opacity);
        }

        private void RaiseLayerMoved(uint movedLayerID, uint movedOverLayerID)
        {
            LayerMoved?.Invoke(movedLayerID, movedOverLayerID);
        }

        private void RaiseLayerMaskChanged(uint idLayer, BitmapSource image)
        {
            LayerMaskChanged?.Invoke(idLayer, image);
        }

        private void RaiseLayerPreviewImageChanged(uint uid)
        {
            LayerPreviewImageChanged?.Invoke(uid);
        }

        private void RaiseIsBrushModeChanged()
        {
            BrushModeChanged?.Invoke();
        }

        private void OnCreateLuminosityMask(uint layoutiD)
        {
            RaiseCreateLuminosityMask(layoutiD);
        }

        private void RaiseCreateLuminosityMask(uint layoutiD)
        {
            CreateLuminosityMask?.Invoke(layoutiD);
        }

        /// <summary>
        /// The message is wrapped in a BlockingProgressInfo. Each method here that shows progress
        /// publishes HideProgress in a finally block.
        /// </summary>
        private void RaiseShowProgress(string message)
        {
            _eventAggregator.GetEvent<ShowProgress>().Publish(new Common.Infrastructure.DataModels.BlockingProgressInfo(message));
        }

        private void RaiseHideProgress()
        {
            _eventAggregator.GetEvent<HideProgress>().Publish();
        }

        private void RaiseExportFinished()
        {
            _eventAggregator.GetEvent<Common.Infrastructure.Events.ExportEvents.ExportFinished>().Publish(ExportResultEnum.Success);
        }

        /// <summary>
        /// async void like the merge methods and used as the AddStamped command action. It shows
        /// the same Merging progress text.
        /// </summary>
        public async void AddStampedLayer()
        {
            RaiseShowProgress(TranslatorExtension.Translate("Merging..."));

            try
            {
                // Nothing is stamped when there is no document or no service.
                if (_document == null || _layersService == null)
                {
                    return;
                }
                // The document's token is passed, so a cancellation ends here through the catch
                // and the progress is still hidden.
                await _layersService.StampLayers(_document, _document.CancellationToken);
            }
            catch (OperationCanceledException) { }
            finally
            {
                RaiseHideProgress();
            }
        }

        /// <summary>
        /// Requires only a document with a current layer. Unlike CanAddNewLayer it does not consult
        /// the layers service.
        /// </summary>
        public bool CanAddStampedLayer()
        {
            if (_document == null)
            {
                return false;
            }
            if(_document.CurrentLayer == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same guard and cancellation handling as the other layer operations, passing the mode
        /// straight to SetImageMappingMode.
        /// </summary>
        public void SetImageMappingMode(uint layerId, ImageMappingModes imageMappingMode)
		{
            try
            {
                if (_document == null || _layersService == null)
                {
                    return;
                }

                _layersService.SetImageMappingMode(_document, layerId, imageMappingMode, _document.CancellationToken);
            }
            catch (OperationCanceledException) { }
        }
	}
}
