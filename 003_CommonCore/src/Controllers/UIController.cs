/*
 * Turns the editor core's IUIController calls into Prism events, published on the event aggregator
 * taken from EventContainer when the controller is built. Each method maps one call to one event
 * type. Calls with several arguments wrap them in a parameters object, so each event carries a
 * single payload. A history step change is framed by StepChanging, published with true and then
 * with false, so StartHistoryStepChange must be paired with StopHistoryStepChange.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Common.Core.DataModels;
using Common.Core.DataModels.Filters;
using Common.Core.DataModels.Parameters;
using Common.Core.Events.DocumentEvents;
using Common.Core.Events.HistoryEvents;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.FlipRotateEvents;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;
using Prism.Events;

namespace Common.Core.Controllers
{
    /// <summary>
    /// Tells the interface of each change the editor core makes, as an event of the program's
    /// aggregator that the panels and menus subscribe to. A change that no part of the interface
    /// listens to is not published.
    /// </summary>
    public class UIController : IUIController
    {
        private readonly IEventAggregator _eventAggregator;

        public UIController()
        {
            // The aggregator is fetched once, and every event of this controller goes through that
            // same instance, so subscribers must use that instance too.
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
        }

        #region Document

        public void RaiseCurrentDocumentChanged(IImageDocument imageDocument)
        {
            // A change of the current document goes out as NewDocumentCreated. No separate event
            // exists for switching to a document that is already open.
            _eventAggregator.GetEvent<NewDocumentCreated>().Publish(imageDocument);
        }

        public void RaiseDocumentContentChanged()
        {
            // Carries no payload, so subscribers must read the document themselves.
            _eventAggregator.GetEvent<DocumentContentChangedEvent>().Publish();
        }

        public void RaiseImageLoadStateChanged(ImageLoadState state)
        {
            _eventAggregator.GetEvent<ImageLoadStateChanged>().Publish(state);
        }

        public void RaiseEditingEnabledChanged(bool state)
        {
            // The editing state is a plain bool, and both true and false go through this same
            // event.
            _eventAggregator.GetEvent<EditingEnabledChanged>().Publish(state);
        }

        public void RaiseFlipRotateChanged(FlipRotateInfo flipRotateInfo)
        {
            _eventAggregator.GetEvent<FlipRotateChanged>().Publish(flipRotateInfo);
        }

        public void RaiseShowProgress(string message)
        {
            // The message is wrapped in BlockingProgressInfo. RaiseHideProgress publishes the
            // matching HideProgress event with no payload.
            _eventAggregator.GetEvent<ShowProgress>().Publish(new BlockingProgressInfo(message));
        }

        public void RaiseHideProgress()
        {
            _eventAggregator.GetEvent<HideProgress>().Publish();
        }

        /// <summary>
        /// Nothing in the interface listens for the start and end of a document's load, of a
        /// render or of a crop, so these publish nothing.
        /// </summary>
        public void StartDocumentLoad()
        {
        }

        public void StopDocumentLoad()
        {
        }

        public void RaiseRenderStarted()
        {
        }

        public void RaiseRenderFinished()
        {
        }

        public void RaiseCropOperationFinished()
        {
        }

        #endregion

        #region History

        public void HistoryStepsChanged(IEnumerable<IHistoryStepInfo> list)
        {
            // The sequence of steps is published as given, so each subscriber enumerates the same
            // object.
            _eventAggregator.GetEvent<StepsChanged>().Publish(list);
        }

        public void HistoryCurrentStepChanged(string fileName)
        {
            // The current step is identified by a file name string.
            _eventAggregator.GetEvent<CurrentStepChanged>().Publish(fileName);
        }

        public void HistoryUserChangedStep(bool canUpdate)
        {
            // canUpdate is forwarded as the event's only payload.
            _eventAggregator.GetEvent<UserChangedStep>().Publish(canUpdate);
        }

        public void StartHistoryStepChange()
        {
            // StepChanging carries true at the start of a step change, and StopHistoryStepChange
            // sends false on the same event, so one subscription sees both edges.
            _eventAggregator.GetEvent<StepChanging>().Publish(true);
        }

        public void StopHistoryStepChange()
        {
            _eventAggregator.GetEvent<StepChanging>().Publish(false);
        }

        #endregion

        #region Layers

        public void RaiseCurrentLayerChanged(ILayer layer)
        {
            _eventAggregator.GetEvent<CurrentLayerChanged>().Publish(layer);
        }

        public void RaiseCurrentLayoutChanged(ILayout layout)
        {
            _eventAggregator.GetEvent<CurrentLayoutChanged>().Publish(layout);
        }

        public void RaiseLayerAdded(ILayer layer, uint afterLayerID)
        {
            // afterLayerID tells subscribers where the new layer sits, and travels with the layer
            // in LayerAddedParameters.
            _eventAggregator.GetEvent<LayerAdded>().Publish(new LayerAddedParameters(layer, afterLayerID));
        }

        public void RaiseLayerBlendModeChanged(ILayer layer, MiplBlendMode blendMode)
        {
            _eventAggregator.GetEvent<LayerBlendModeChanged>().Publish(new LayerBlendModeChangedParameters(layer, blendMode));
        }

        public void RaiseLayerEnabledChanged(ILayer layer)
        {
            _eventAggregator.GetEvent<LayerEnabledChanged>().Publish(layer);
        }

        public void RaiseLayerMaskChanged(uint idLayer, BitmapSource imageMask)
        {
            // Layer and filter masks share MaskChangedParameters but use different events:
            // LayerMaskChanged here and FilterMaskChanged below. A subscriber to one never
            // receives the other kind of id.
            _eventAggregator.GetEvent<LayerMaskChanged>().Publish(new MaskChangedParameters(idLayer, imageMask));
        }

        public void RaiseLayerMoved(uint layerID, uint movedOverLayerID)
        {
            // Both ids travel in LayerMovedParameters, the moved layer first and the layer it was
            // moved over second.
            _eventAggregator.GetEvent<LayerMoved>().Publish(new LayerMovedParameters(layerID, movedOverLayerID));
        }

        public void RaiseLayerNameChanged(uint layerID, string name)
        {
            _eventAggregator.GetEvent<LayerNameChanged>().Publish(new LayerNameChangedParameters(layerID, name));
        }

        public void RaiseLayerOpacityChanged(ILayer layer, double opacite)
        {
            _eventAggregator.GetEvent<LayerOpacityChanged>().Publish(new LayerOpacityChangedParameters(layer, opacite));
        }

        public void RaiseLayerPreviewImageChanged(uint uid)
        {
            _eventAggregator.GetEvent<LayerPreviewImageChanged>().Publish(uid);
        }

        public void RaiseLayerRemoved(uint removedLayerID)
        {
            // Only the removed layer's id is sent, not the layer object.
            _eventAggregator.GetEvent<LayerRemoved>().Publish(removedLayerID);
        }

        public void ImageMappingModeChanged(ImageMappingModes mode)
        {
            _eventAggregator.GetEvent<ImageMappingModeChanged>().Publish(mode);
        }

        #endregion

        #region Filters

        public void RaiseCurrentFilterChanged(IFilterDTO filter)
        {
            _eventAggregator.GetEvent<CurrentFilterChanged>().Publish(filter);
        }

        public void RaiseFilterUpdated(uint layerID, IFilterDTO updatedFilter)
        {
            // The owning layer's id is sent with the filter. EffectUpdated below adds the filter
            // id for a single effect.
            _eventAggregator.GetEvent<FilterUpdated>().Publish(new FilterUpdatedParameters(layerID, updatedFilter));
        }

        public void RaiseEffectUpdated(uint layerID, uint filterID, IEffectDTO updatedEffect)
        {
            _eventAggregator.GetEvent<EffectUpdated>().Publish(new EffectUpdatedParameters(layerID, filterID, updatedEffect));
        }

        public void RaiseFilterRemoved(uint layerID, uint removedFilterID)
        {
            _eventAggregator.GetEvent<FilterRemoved>().Publish(new FilterRemovedParameters(layerID, removedFilterID));
        }

        public void RaiseFilterMaskChanged(uint idFilter, BitmapSource imageMask)
        {
            _eventAggregator.GetEvent<FilterMaskChanged>().Publish(new MaskChangedParameters(idFilter, imageMask));
        }

        /// <summary>
        /// This overload publishes MaskChanged with no payload, an event different from
        /// FilterMaskChanged, which carries an id and an image.
        /// </summary>
        public void RaiseFilterMaskChanged()
        {
            _eventAggregator.GetEvent<MaskChanged>().Publish();
        }

        public void RaiseFiltersAmountChanged(ILayer layer, double amount)
        {
            // The amount is the layer-wide filters amount, paired with the layer in
            // FiltersAmountChangedParameters.
            _eventAggregator.GetEvent<FiltersAmountChanged>().Publish(new FiltersAmountChangedParameters(layer, amount));
        }

        public void RaiseFiltersGroupChanged(uint layerID, IFiltersGroupDTO presetData, IFilterDTO scrollToFilter = null)
        {
            // scrollToFilter defaults to null. When given, it is passed in the parameters along
            // with the layer id and the group.
            _eventAggregator.GetEvent<FiltersGroupChanged>().Publish(new FiltersGroupChangedParameters(layerID, presetData, scrollToFilter));
        }

        public void RaiseFiltersInLayerChanged(ILayer layer)
        {
            // Publishes the layer itself, so subscribers read its filters from it.
            _eventAggregator.GetEvent<FiltersInLayerChanged>().Publish(layer);
        }

        /// <summary>
        /// Nothing in the interface listens for these changes of one filter, for a move of a
        /// filter (the filters group change that follows it is published), for the brushes to be
        /// set up again or for the develop parameters, so these publish nothing.
        /// </summary>
        public void RaiseFilterChanged(ILayer layer, IFilterDTO filter)
        {
        }

        public void RaiseFilterMoved(uint layerID, uint filterID, uint movedOverFilterID)
        {
        }

        public void RaiseReinitBrush(uint filterId)
        {
        }

        public void DevelopParametersChanged(double value, DevelopParametersEnum type)
        {
        }

        #endregion

        #region Presets and workspaces

        public void UpdatePresetsPreview()
        {
            // PresetsPreviewUpdated and LoadNewGroup carry no payload.
            _eventAggregator.GetEvent<PresetsPreviewUpdated>().Publish();
        }

        public void LoadNewGroupPreset()
        {
            _eventAggregator.GetEvent<LoadNewGroup>().Publish();
        }

        /// <summary>
        /// Nothing in the interface listens for the list of workspaces to change.
        /// </summary>
        public void RaiseWorkspacesListChanged()
        {
        }

        #endregion
    }
}
