/*
 * Drives the AI deblur filter's panel. It picks out the level, deblur-type and face-enhance items
 * and wires their apply events while the panel is expanded. It also counts pending renders, so the
 * controls stay disabled and an animation view stays shown until the layer has reported each of
 * them finished. StartExpand subscribes and resets the bookkeeping, StartCollapse removes those
 * subscriptions, and OnRenderFinished ends the animation when the count reaches zero. Type and
 * face-enhance only feed the parent effect after a level has been applied, and on their own they
 * never make the filter count as changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Luminar.Filters.Edits;
using Common.Filters.Interfaces;
using Common.Infrastructure.Events.FiltersCommandEvents;
using Common.Infrastructure.Enums;
using Luminar.Filters.Interfaces;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Managers;
using Common.Web.Interfaces;

using Luminar.Filters.ViewModels.BaseEffects;
using Prism.Events;

namespace Luminar.Filters.Models.Filters
{
    public class DeblurAIFilterModel : FilterModel
    {
        public event Action AnimationStateChanged;
        public bool IsAnimationEnabled { get; private set; }

        private const string _levelParamName = "Level";
        private const string _faceEnhanceName = "FaceEnhance";
        private const string _typeParamName = "DeblurType";

        private readonly INavigationManager _navigationManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IImageComposerStorage _composerStorage;
        private List<IFilterItem> _filterItems;
        private TripleButtonViewModel _level;
        private ComboboxViewModel _deblurType;
        private CheckboxViewModel _faceEnhance;
        private SubscriptionToken _maskingTabSubscriptionToken;
        private ILayerModel _currentLayer;
        private double _lastDeblurTypeValue;
        private double _lastFaceEnhanceValue;
        /// <summary>
        /// Number of renders still awaited. It counts one per level apply, plus one for each of
        /// type and face-enhance whose value moved since the last render start; each finished event
        /// takes one off.
        /// </summary>
        private int _paramsToRenderCount;

        public DeblurAIFilterModel(IFilterDTO filter, IEffectsFactory effectsFactory, IEditsManager editsManager, IMaskManager maskManager, IImageComposerStorage composerStorage, INavigationManager navigationManager, IEventAggregator eventAggregator, IFiltersAvailabilityProvider filtersAvailabilityProvider, IDescriptionInfoProvider descriptionInfoProvider, IFreemiumFeatureHelper freemiumFeatureHelper) : base(filter,
            effectsFactory, editsManager, maskManager, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeatureHelper)
        {
            _composerStorage = composerStorage;
            _navigationManager = navigationManager;
            _eventAggregator = eventAggregator;
        }

        public override List<IFilterItem> GetFilterItems()
        {
            _filterItems = base.GetFilterItems();
            // Items are found by parameter name, and FirstOrDefault leaves a field null when no
            // item carries that name.
            _level = _filterItems.Where(x => x?.GetParamName() == _levelParamName).Cast<TripleButtonViewModel>().FirstOrDefault();
            _faceEnhance = _filterItems.Where(x => x?.GetParamName() == _faceEnhanceName).Cast<CheckboxViewModel>().FirstOrDefault();
            // Type and face-enhance start out not feeding the parent effect; OnLevelValueApplied
            // turns that on once a level is applied.
            _faceEnhance.SetIsValueAffectsParent(false, false);
            _deblurType = _filterItems.Where(x => x?.GetParamName() == _typeParamName).Cast<ComboboxViewModel>().FirstOrDefault();
            _deblurType.SetIsValueAffectsParent(false, false);
            return _filterItems;
        }

        public override void StartExpand()
        {
            base.StartExpand();

            IsAnimationEnabled = false;
            // The layer is captured once per expand, and render-finished events are matched
            // against its Id.
            _currentLayer = _composerStorage?.CurrentImageComposer?.CurrentLayer;
            if (_deblurType is not null)
            {
                _deblurType.ValueApplied += OnDeblurTypeValueApplied;
            }

            if (_faceEnhance is not null)
            {
                _faceEnhance.ValueApplied += OnFaceEnhancerValueApplied;
            }

            // Without a current layer, the level's render-start event is not hooked, so no render
            // count is kept.
            if (_level is not null && _currentLayer is not null)
            {
                UpdateItemsEnabled(true);
                _level.ParamRenderStarted += OnLevelValueApplied;
                _level.StartExpand();
                _level.UpdateSelectedButtonProgress(false);
            }

            AnimationStateChanged?.Invoke();
            // The token is kept so StartCollapse can unsubscribe this exact handler.
            _maskingTabSubscriptionToken = _eventAggregator.GetEvent<FilterMaskingTabUnloaded>().Subscribe(OnMaskingUnloaded);
            _paramsToRenderCount = 0;
            // These are the baselines: OnRenderStarted counts a type or face-enhance render only
            // when the current value differs from them.
            _lastDeblurTypeValue = _deblurType?.Value ?? 0;
            _lastFaceEnhanceValue = _faceEnhance?.Value ?? 0;
        }

        public override void StartCollapse()
        {
            base.StartCollapse();

            // Removes the handlers added in StartExpand and EnableAnimation, so a collapsed panel
            // no longer reacts to item or layer events.
            _deblurType.ValueApplied -= OnDeblurTypeValueApplied;
            _level.ParamRenderStarted -= OnLevelValueApplied;
            _faceEnhance.ValueApplied -= OnFaceEnhancerValueApplied;
            _level.UpdateSelectedButtonProgress(false);
            _level.ResetSelection();
            if (_currentLayer is not null)
            {
                _currentLayer.ParamRenderFinished -= OnRenderFinished;
            }
            _eventAggregator.GetEvent<FilterMaskingTabUnloaded>().Unsubscribe(_maskingTabSubscriptionToken);
        }

        public override bool IsFilterChanged()
        {
            return IsFilterEffectsChanged() || IsFilterMaskExist();
        }

        protected internal override bool IsFilterEffectsChanged()
        {
            // Type and face-enhance are left out, so changing only the deblur type or face-enhance
            // does not mark the filter as changed.
            return Effects.Where(x => x.ParamName != _faceEnhanceName && x.ParamName != _typeParamName).Any(x => x.IsValueChanged);
        }

        private void OnLevelValueApplied()
        {
            // Counts the level's own render before OnRenderStarted adds any for a changed type or
            // face-enhance.
            _paramsToRenderCount++;
            OnRenderStarted();
            // From here on type and face-enhance feed the parent effect, and true is passed for
            // isNeedSetValues.
            SetIsValueAffectsParent(true, true);
        }

        private void OnDeblurTypeValueApplied()
        {
            // A type change starts a render only after a level has been applied and only when the
            // value differs from the last rendered one; re-selecting the same type does nothing.
            if (_level.IsValueChanged &&
                _lastDeblurTypeValue != _deblurType?.Value)
            {
                _level.UpdateSelectedButtonProgress(true);
                OnRenderStarted();
                AnimationStateChanged?.Invoke();
            }
        }

        private void OnFaceEnhancerValueApplied()
        {
            // This handler does not compare values; OnRenderStarted adds a face-enhance render
            // only if its value moved.
            if (_level.IsValueChanged)
            {
                OnRenderStarted();
                AnimationStateChanged?.Invoke();
            }
        }

        private void OnRenderStarted()
        {
            // Example: a level apply with the type changed from 0 to 1 and face-enhance unchanged
            // gives a count of 1 + 1 = 2, so two finished events are needed.
            if (_deblurType.Value != _lastDeblurTypeValue)
            {
                _paramsToRenderCount++;
            }

            if (_faceEnhance.Value != _lastFaceEnhanceValue)
            {
                _paramsToRenderCount++;
            }

            _lastDeblurTypeValue = _deblurType.Value;
            _lastFaceEnhanceValue = _faceEnhance.Value;

            // The controls stay disabled until OnRenderFinished sees the count reach zero.
            UpdateItemsEnabled(false);

            EnableAnimation();
        }

        private void EnableAnimation()
        {
            // With no current layer, no render-finished event would arrive, so the animation is
            // not started.
            if(_currentLayer is not null)
            {
                IsAnimationEnabled = true;
                _currentLayer.ParamRenderFinished += OnRenderFinished;
                _ = _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.DeblurAIButton);
            }
        }

        private void UpdateItemsEnabled(bool isEnabled)
        {
            _level.IsEnabled = isEnabled;

            if(_deblurType is not null)
                _deblurType.IsEnabled = isEnabled;
            if (_faceEnhance is not null)
                _faceEnhance.IsEnabled = isEnabled;
        }

        private void OnRenderFinished(string layerId)
        {
            // Every finished event lowers the count, even one for another layer id; the wait ends
            // only on a matching id with the count at zero.
            _paramsToRenderCount--;
            if (_currentLayer is not null && _currentLayer.Id == layerId && _paramsToRenderCount == 0)
            {
                // Unhooked here, so the next EnableAnimation call subscribes again.
                _currentLayer.ParamRenderFinished -= OnRenderFinished;
                if (_level is not null)
                {
                    UpdateItemsEnabled(true);
                    _level.UpdateSelectedButtonProgress(false);
                }
                // The animation is switched off and the view returns to the bottom gallery only
                // while the panel is still expanded.
                if (IsFilterExpand)
                {
                    IsAnimationEnabled = false;
                    AnimationStateChanged?.Invoke();
                    _ = _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.BottomGallery);
                }
            }
        }

        public override void SetDTO(IFilterDTO filter)
        {
            base.SetDTO(filter);
            // After a DTO is loaded, type and face-enhance feed the parent only when the level
            // reports a changed value.
            SetIsValueAffectsParent(_level.IsValueChanged);
        }

        public override void Delete()
        {
            base.Delete();
            // Resets the render bookkeeping, so a later apply compares against the values left
            // after deletion.
            _paramsToRenderCount = 0;
            _lastDeblurTypeValue = _deblurType?.Value ?? 0;
            _lastFaceEnhanceValue = _faceEnhance?.Value ?? 0;
        }

        private void SetIsValueAffectsParent(bool isValueAffectsParent, bool isNeedSetValues = false)
        {
            _faceEnhance?.SetIsValueAffectsParent(isValueAffectsParent, isNeedSetValues);
            _deblurType?.SetIsValueAffectsParent(isValueAffectsParent, isNeedSetValues);
        }

        private void OnMaskingUnloaded()
        {
            // Nothing happens when the filter is expanded without a current layer.
            if (IsFilterExpand && _currentLayer is not null && _currentLayer.EffectRenderInProgress && IsFilterEffectsChanged())
            {
                // Returns to the deblur animation view when the masking tab closes while a render
                // of changed effects is still running.
                _ = _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.DeblurAIButton);
            }
        }
    }
}
