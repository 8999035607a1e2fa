/*
 * Controls the denoise filter panel's item states around a render of its Level parameter. On
 * expand it finds the shown Level triple-button item and the current composer layer. While a level
 * render runs it disables the other items and switches to the comparing view. When the layer
 * reports that the render has finished, it re-enables them, returns to the image preview and
 * raises the zoom to at least 1. GetFilterItems must run before StartExpand, because StartExpand
 * and UpdateItemsEnabled read the list it caches. Composer init and reinit events drop the layer
 * and clear button progress, and StartCollapse detaches the handlers that StartExpand attached.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.FiltersCommandEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces.Managers;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.ViewModels.Base;
using Luminar.Filters.ViewModels.BaseEffects;
using MiplWrapper;
using Prism.Events;

namespace Luminar.Filters.Models.Filters
{
    public class DenoiseAIFilterModel : RAWFilterModel
    {
        /// <summary>
        /// Parameter name that picks the Level item out of the cached filter items.
        /// </summary>
        private const string _levelParamName = "Level";
        /// <summary>
        /// Minimum zoom scale after a render finishes; a smaller preview scale is raised to this
        /// value.
        /// </summary>
        private const int _zoomScale = 1;

        private readonly IRenderManager _renderManager;
        private readonly INavigationManager _navigationManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IImageComposerStorage _composerStorage;

        /// <summary>
        /// Filled by GetFilterItems; StartExpand searches it for the Level item, and
        /// UpdateItemsEnabled toggles every other item in it.
        /// </summary>
        private List<IFilterItem> _filterItems;

        private TripleButtonViewModel _level;
        private SubscriptionToken _token;
        /// <summary>
        /// Layer captured at expand time, whose ParamRenderFinished event marks the end of a level
        /// render. ResetItems sets it to null, so EnableAnimation and OnRenderFinished do nothing
        /// until the next expand captures a layer again.
        /// </summary>
        private ILayerModel _currentLayer;

        public DenoiseAIFilterModel(FiltersGroupModel filtersGroup, IFilterDTO filter, IEffectsFactory effectsFactory,
            IDispatcher dispatcher, IEditsManager editsManager, IMaskManager maskManager,
            IImageComposerStorage composerStorage, IRenderManager renderManager,
            INavigationManager navigationManager, IEventAggregator eventAggregator)
            : base(filtersGroup, filter, effectsFactory, dispatcher, editsManager, maskManager, composerStorage)
        {
            _composerStorage = composerStorage;
            _renderManager = renderManager;
            _navigationManager = navigationManager;
            _eventAggregator = eventAggregator;


            // Both composer events lead to ResetItems, clearing render progress and the captured
            // layer.
            _composerStorage.ComposerInit += OnComposerInit;
            _composerStorage.ComposerReinit += OnComposerReinit;
        }


        public override List<IFilterItem> GetFilterItems()
        {
            _filterItems = base.GetFilterItems();
            return _filterItems;
        }

        public override void StartExpand()
        {
            base.StartExpand();

            _currentLayer = _composerStorage?.CurrentImageComposer?.CurrentLayer;
            // Only a shown item counts, and every item named Level is cast to
            // TripleButtonViewModel.
            _level = _filterItems
                .Where(x => x?.GetParamName() == _levelParamName)
                .Cast<TripleButtonViewModel>()
                .FirstOrDefault(x => x.IsShowed);

            if (_level != null && _currentLayer != null)
            {
                _level.ParamRenderStarted += OnRenderStarted;

                // For RAW filters a render may already be running at expand time. For example, if
                // Level was changed and one value is in progress, isEnabled is false, the other
                // items stay disabled, and EnableAnimation waits for the finish event.
                if (IsFilterRaw)
                {
                    var isInProgress = _level.Values.Any(x => x.IsInProgress);
                    var isEnabled = _level.IsValueChanged && !isInProgress;
                    UpdateItemsEnabled(isEnabled);
                    if (isInProgress)
                    {
                        EnableAnimation();
                    }
                }
                else
                {
                    // Non-RAW: any progress shown on the selected button is cleared, and the other
                    // items are enabled only if Level has been changed.
                    _level.UpdateSelectedButtonProgress(false);
                    UpdateItemsEnabled(_level.IsValueChanged);
                }
            }


            // The token is kept so that StartCollapse can unsubscribe this same subscription; each
            // expand subscribes once.
            _token = _eventAggregator.GetEvent<FilterMaskingTabUnloaded>().Subscribe(OnMaskingUnloaded);
        }

        public override void SetDTO(IFilterDTO filter)
        {
            base.SetDTO(filter);

            // The comparison with false lets a null _level skip the call, since UpdateItemsEnabled
            // dereferences _level.
            if (_level?.IsValueChanged == false)
            {
                UpdateItemsEnabled(false);
            }
        }

        public override void StartCollapse()
        {
            base.StartCollapse();

            if (_level != null)
            {
                _level.ParamRenderStarted -= OnRenderStarted;
            }
            if (!IsFilterRaw && _currentLayer != null)
            {
                _currentLayer.ParamRenderFinished -= OnRenderFinished;
            }

            _eventAggregator.GetEvent<FilterMaskingTabUnloaded>().Unsubscribe(_token);
        }


        /// <summary>
        /// A new level render locks the other items and waits for the finish event in the comparing
        /// view.
        /// </summary>
        private void OnRenderStarted()
        {
            UpdateItemsEnabled(false);
            EnableAnimation();
        }

        private void EnableAnimation()
        {
            // With no captured layer there is no finish event to wait for, so neither the
            // subscription nor the navigation happens.
            if (_currentLayer != null)
            {
                _currentLayer.ParamRenderFinished += OnRenderFinished;
                _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.FiltersComparingView);
            }
        }

        private void UpdateItemsEnabled(bool isEnabled)
        {
            // The Level item itself always stays enabled; only the other items follow isEnabled.
            _level.IsEnabled = true;
            foreach (var item in _filterItems.Except(_level.ToSingleItemList()))
            {
                item.IsEnabled = isEnabled;
            }
        }

        private void OnRenderFinished()
        {
            if (_currentLayer != null)
            {
                // The handler unsubscribes itself first, so each subscription made in
                // EnableAnimation is answered once.
                _currentLayer.ParamRenderFinished -= OnRenderFinished;

                if (_level != null)
                {
                    UpdateItemsEnabled(true);
                    _level.UpdateSelectedButtonProgress(false);
                }

                // Navigation and zoom happen only while the panel is expanded. A scale of 0.5 is
                // raised to 1; a scale of 2 is left alone.
                if (IsFilterExpand)
                {
                    _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.EditorImagePreviewView);

                    if (_renderManager?.ImageState?.ImageStateInfo != null
                        && _renderManager.ImageState.ImageStateInfo.Scale < _zoomScale)
                    {
                        _renderManager.ImageState.ZoomScaleChange(_zoomScale);
                    }
                }
            }
        }

        private void OnMaskingUnloaded()
        {
            // After the masking tab closes, the view goes back to comparing only if a level render
            // is still in progress.
            if (IsFilterExpand && _level != null && _level.Values.Any(x => x.IsInProgress))
            {
                _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.FiltersComparingView);
            }
        }

        /// <summary>
        /// Shared by the composer init and reinit handlers. It stops waiting for the old layer's
        /// render, re-enables all items, clears button progress and forgets the layer.
        /// </summary>
        private void ResetItems()
        {
            if (_currentLayer != null)
            {
                _currentLayer.ParamRenderFinished -= OnRenderFinished;
            }

            if (_level != null)
            {
                UpdateItemsEnabled(true);
                _level.ResetButtonsProgress();
            }

            _currentLayer = null;
        }

        private void OnComposerReinit()
        {
            ResetItems();
        }

        private void OnComposerInit(bool obj)
        {
            ResetItems();
        }
    }
}
