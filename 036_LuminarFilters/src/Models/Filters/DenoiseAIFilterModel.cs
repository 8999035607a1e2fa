/*
 * Runs an AI denoise filter whose "Level" button item starts a render on the current layer. While
 * that render runs, the other items are disabled, IsAnimationEnable is set and a processing tip is
 * shown. When the layer reports that render as finished, the items come back, the tip is hidden,
 * the zoom is raised to at least 1 and a performance log entry is closed. GetFilterItems must run
 * before StartExpand or SetDTO, because the level item is looked up in its cached list.
 * StartExpand attaches handlers that StartCollapse removes, and any composer init or reinit clears
 * them through ResetItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Core.Effects;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters;
using Common.Filters.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces.Effects;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics.Loggers;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.ViewModels.Buttons;
using Luminar.Filters.ViewModels.BaseEffects;
using Prism.Events;
using Common.Infrastructure.Events.FiltersCommandEvents;

namespace Luminar.Filters.Models.Filters
{
    public class DenoiseAIFilterModel : RAWFilterModel
    {
        /// <summary>
        /// Parameter name that identifies the level item among the cached filter items.
        /// </summary>
        private const string _levelParamName = "Level";
        /// <summary>
        /// Lowest zoom kept after a render finishes while expanded: a scale of 0.5 is raised to 1,
        /// while a scale of 2 is left alone.
        /// </summary>
        private const int _zoomScale = 1;

        private readonly IRenderManager _renderManager;
        private readonly INavigationManager _navigationManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IImageComposerStorage _composerStorage;

        /// <summary>
        /// Null until GetFilterItems runs; until then GetTripleButtonViewModel returns null and no
        /// handlers are attached.
        /// </summary>
        private List<IFilterItem> _filterItems;
        private TripleButtonViewModel _level;
        private SubscriptionToken _token;
        /// <summary>
        /// Layer captured at expand time; render-finished events are matched against its Id, and it
        /// is set back to null by ResetItems.
        /// </summary>
        private ILayerModel _currentLayer;

        /// <summary>
        /// Raised at the end of every StartExpand and when a render finishes while the filter is
        /// expanded, so listeners can re-read IsAnimationEnable.
        /// </summary>
        public event Action AnimationStateChanged;

        public bool IsAnimationEnable { get; private set; }

        public DenoiseAIFilterModel(IFilterDTO filter, IEffectsFactory effectsFactory,
            IDispatcher dispatcher, IEditsManager editsManager, IMaskManager maskManager, IImageComposerStorage composerStorage,
            IRenderManager renderManager, INavigationManager navigationManager, IEventAggregator eventAggregator,
            IFiltersAvailabilityProvider filtersAvailabilityProvider, IDescriptionInfoProvider descriptionInfoProvider,
            IFreemiumFeatureHelper freemiumFeaturesHelper)
            : base(filter, effectsFactory, dispatcher, editsManager, maskManager, composerStorage, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeaturesHelper)
        {
            _composerStorage = composerStorage;
            _renderManager = renderManager;
            _navigationManager = navigationManager;
            _eventAggregator = eventAggregator;
            // These subscriptions stay for the whole lifetime of the model; both handlers lead to
            // ResetItems.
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
            // The flag starts cleared on each expand and is set again only if a render is found
            // running.
            IsAnimationEnable = false;
            _currentLayer = _composerStorage?.CurrentImageComposer?.CurrentLayer;
            _level = GetTripleButtonViewModel();
            // Without both a level item and a layer, no render handlers are attached; the event is
            // still raised and the masking subscription still made.
            if (_level != null && _currentLayer != null)
            {
                _level.ParamRenderStarted += OnRenderStarted;
                var inProgress = _currentLayer.EffectRenderInProgress;
                // A RAW filter whose layer is already rendering resumes that render: the other
                // items are disabled and the animation waits for the running render to finish.
                if (IsFilterRaw && inProgress)
                {
                    var isValueChanged = _level.IsValueChanged && !inProgress;
                    _level.UpdateSelectedButton();
                    UpdateItemsEnabled(isValueChanged);
                    if (inProgress)
                    {
                        EnableAnimation();
                    }
                }
                else
                {
                    // A fresh expand clears the button progress and enables the other items only
                    // when the level item reports a changed value.
                    _level.StartExpand();
                    _level.UpdateSelectedButtonProgress(false);
                    UpdateItemsEnabled(_level.IsValueChanged);
                }
            }

            AnimationStateChanged?.Invoke();
            // The token is kept so StartCollapse can unsubscribe this exact subscription.
            _token = _eventAggregator.GetEvent<FilterMaskingTabUnloaded>().Subscribe(OnMaskingUnloaded);
        }

        public override void SetDTO(IFilterDTO filter)
        {
            base.SetDTO(filter);
            // The level item is looked up again after the base class applies the new DTO, so the
            // enabled state matches the new values.
            _level = GetTripleButtonViewModel();
            if (_level != null)
            {
                UpdateItemsEnabled(_level.IsValueChanged);
            }
        }

        public override void StartCollapse()
        {
            base.StartCollapse();
            // If StartExpand found no level item, _level is null here and nothing is removed.
            if (_level != null)
            {
                _level.ParamRenderStarted -= OnRenderStarted;
            }
            if (_currentLayer != null)
            {
                _currentLayer.ParamRenderFinished -= OnRenderFinished;
            }

            // Pairs with the subscription made in StartExpand.
            _eventAggregator.GetEvent<FilterMaskingTabUnloaded>().Unsubscribe(_token);
        }

        /// <summary>
        /// Runs when the level button starts a render: the other items are locked and the
        /// processing tip is shown until OnRenderFinished.
        /// </summary>
        private void OnRenderStarted()
        {
            UpdateItemsEnabled(false);
            EnableAnimation();
        }

        private TripleButtonViewModel GetTripleButtonViewModel()
        {
            // Returns the first shown item named Level, or null when the items are not loaded or
            // none is shown.
            return _filterItems?
                .Where(x => x?.GetParamName() == _levelParamName)
                .Cast<TripleButtonViewModel>()
                .FirstOrDefault(x => x.IsShowed);
        }

        private void EnableAnimation()
        {
            // With no layer there is no finish event to wait for, so the animation flag is left
            // unchanged.
            if (_currentLayer == null)
            {
                return;
            }

            IsAnimationEnable = true;
            // This is a one-shot handler: OnRenderFinished detaches it as soon as the matching
            // layer reports back.
            _currentLayer.ParamRenderFinished += OnRenderFinished;
            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.NavigateProcessingTip);
        }

        private void UpdateItemsEnabled(bool isEnabled)
        {
            // The level item itself is always enabled so the user can pick another level; only the
            // other items follow isEnabled.
            _level.IsEnabled = true;
            foreach (var item in _filterItems.Except(_level.ToSingleItemList()))
            {
                item.IsEnabled = isEnabled;
                if (item.GetParamName() == "Color Denoise")
                {
                    var layer = _composerStorage.CurrentImageComposer?.CurrentLayer;
                    if (layer != null)
                    {
                        // Color Denoise is also turned off for a RAW edit of a monochrome layer.
                        // For example, with isEnabled true, IsEditRaw true and IsMonochrome true,
                        // the result is false.
                        item.IsEnabled &= !IsEditRaw() || !layer.IsMonochrome;
                    }
                }
            }
        }

        private void OnRenderFinished(string layerId)
        {
            // Finish events from other layers are ignored, and so is a layer cleared by
            // ResetItems.
            if (_currentLayer != null && _currentLayer.Id == layerId)
            {
                _currentLayer.ParamRenderFinished -= OnRenderFinished;
                if (_level != null)
                {
                    UpdateItemsEnabled(_level.IsValueChanged);
                    _level.UpdateSelectedButtonProgress(false);
                }

                // Items and button progress are restored even when collapsed; the animation, tip
                // and zoom changes happen only while the filter is expanded.
                if (!IsFilterExpand)
                    return;

                    IsAnimationEnable = false;
                    AnimationStateChanged?.Invoke();
                    _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.NavigateHideTip);
                    if (_renderManager?.ImageState?.ImageStateInfo != null)
                    {
                        // Zoom is only ever raised, never lowered, and only when the render
                        // manager has image state info.
                        if (_renderManager.ImageState.ImageStateInfo.Scale < _zoomScale)
                        {
                        _renderManager.ImageState.ZoomScaleChange(_zoomScale);
                        }
                    }
                    WriteEndLog();
            }
        }

        private void OnMaskingUnloaded()
        {
            if (IsFilterExpand)
            {
                // When the masking tab closes while a level button is still in progress, the
                // processing tip is shown again.
                if (_level != null && _level.Values.Any(x => x.IsInProgress))
                {
                    _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.NavigateProcessingTip);
                }
            }
        }

        /// <summary>
        /// Detaches the finish handler, re-enables every item, clears button progress and forgets
        /// the layer. After this, late finish events are ignored and EnableAnimation does nothing
        /// until the next StartExpand.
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

        private void OnComposerInit(bool isRaw)
        {
            ResetItems();
        }

        private void WriteEndLog()
        {
            // Closes the performance entry under NameOriginal; if the factory returns no logger,
            // nothing is written.
            LoggersFactory.CreatePerformanceLogger()?.WriteLogEnd(NameOriginal);
        }
    }
}
