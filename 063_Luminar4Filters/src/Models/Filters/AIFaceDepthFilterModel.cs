/*
 * Builds the editing model for an AI face-lighting filter with five numbered lights, labelled 0 to
 * 4. The "Order" optional data holds the list of lights that are on. Lights are added to the front
 * of that list and removed from it through copies, and that list controls whether the exposure,
 * smoothing and light-contrast sliders are enabled. GetFilterItems must run before the tab-related
 * members, because it captures the light tab and adds a texture loader and a combined
 * texture-position control to each light. Light positions come from relative points converted to
 * angle effects, with the last value written to history kept per light. Subscribing to the history
 * manager collapses and re-expands the filter around undo and redo steps.
 */
using Common.Filters.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Events;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Logics;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.Models.Effects;
using Luminar.Filters.ViewModels.BaseEffects;
using Luminar.Filters.ViewModels;
using Luminar4.Filters.ViewModels;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Managers;

namespace Luminar4.Filters.Models.Filters
{
    public class AIFaceDepthFilterModel : FilterModel
    {
        /// <summary>
        /// Fixes the size of _allLights and _currentLightPositions, so valid light numbers are 0 to
        /// 4.
        /// </summary>
        private const int LightCount = 5;

        private readonly IPathsProvider _pathsProvider;
        private readonly IDispatcher _dispatcher;
        private readonly IDialogCreator _dialogCreator;
        /// <summary>
        /// The candidate pool that NextLight searches for a light that is not yet in Order.
        /// </summary>
        private readonly List<int> _allLights = Enumerable.Range(0, LightCount).ToList();
        private readonly IList<LightTextureLoaderViewModel> _lightTextureLoaders = new List<LightTextureLoaderViewModel>();
        private readonly IEditsManager _editsManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly SteplessHistoryManager _steplessHistoryManager;
        /// <summary>
        /// Holds, per light index, the angle values last written with history. These are passed to
        /// SetEffectParameters as the previous values, and null means there is no baseline yet.
        /// </summary>
        private readonly Dictionary<IEffectDTO, double>[] _currentLightPositions = new Dictionary<IEffectDTO, double>[LightCount];

        private readonly EffectModel _exposure;
        private readonly EffectModel _smooth;
        private readonly EffectModel _lightContrast;

        private readonly OptionalDataModel<List<float>> _order;
        private LightTabViewModel _lightTab;

        public event Action Expand;
        public event Action Collapse;
        public IReadOnlyCollection<float> Order => _order.Value;

        public AIFaceDepthFilterModel(
            IFilterDTO filter,
            IEffectsFactory effectsFactory,
            IEditsManager editsManager,
            IMaskManager maskManager,
            IFiltersAvailabilityProvider filtersAvailabilityProvider,
            IEventAggregator eventAggregator,
            IDescriptionInfoProvider descriptionInfoProvider,
            IPathsProvider pathsProvider,
            IDispatcher dispatcher,
            SteplessHistoryManager steplessHistoryManager,
            IDialogCreator dialogCreator,
            IFreemiumFeatureHelper freemiumFeaturesHelper)
            : base(
                filter, effectsFactory, editsManager, maskManager, filtersAvailabilityProvider, eventAggregator,
                descriptionInfoProvider, freemiumFeaturesHelper)
        {
            _steplessHistoryManager = steplessHistoryManager;
            _eventAggregator = eventAggregator;
            _pathsProvider = pathsProvider;
            _dispatcher = dispatcher;
            _editsManager = editsManager;
            _dialogCreator = dialogCreator;
            // Holds the light numbers that are on as floats, with the most recently added light
            // first.
            _order = GetOptionalData<List<float>>("Order", string.Empty);
            _order.ValueChanged += OnOrderValueChanged;

            _exposure = GetEffect("Exposure");
            _smooth = GetEffect("FilterRadius");
            _lightContrast = GetEffect("Light Contrast");
        }

        private void OnOrderValueChanged()
        {
        }

        public override void SetDTO(IFilterDTO filter)
        {
            base.SetDTO(filter);
            UpdateEnablingCommonSliders();
        }

        public override void UpdateEffect(IEffectDTO effect)
        {
            base.UpdateEffect(effect);
            UpdateEnablingCommonSliders();
        }

        public override void StartExpand()
        {
            base.StartExpand();
            Expand?.Invoke();
        }

        /// <summary>
        /// Resets every texture loader and then puts each tab's texture position back to the
        /// current values before the base deletion runs. This dereferences _lightTab, so it depends
        /// on GetFilterItems having assigned it.
        /// </summary>
        public override void OnDeleted()
        {
            _lightTextureLoaders.ForEachNullSafe(textureLoader =>
            {
                textureLoader.Reset();
            });

            _lightTab.InitializeTabs();

            foreach (var tab in _lightTab.Tabs)
            {
                SetTextureCurrentPosition(tab);
            }
            
            base.OnDeleted();
        }

        public override void StartCollapse()
        {
            base.StartCollapse();
            Collapse?.Invoke();
        }

        /// <summary>
        /// Undoes exactly the three subscriptions made in StartLocalHistory, including this handler
        /// itself, so the history session ends the filter's participation on its own.
        /// </summary>
        public void OnHistoryFinished()
        {
            _steplessHistoryManager.ImageHistoryStepChanging -= OnImageHistoryStepChanging;
            _steplessHistoryManager.ImageHistoryStepChanged -= OnImageHistoryStepChanged;
            _steplessHistoryManager.HistoryFinished -= OnHistoryFinished;
        }

        /// <summary>
        /// Subscribes before starting the session so that step events raised by the new local
        /// history, which is scoped to the current edit id, already reach this model.
        /// </summary>
        public void StartLocalHistory()
        {
            _steplessHistoryManager.ImageHistoryStepChanging += OnImageHistoryStepChanging;
            _steplessHistoryManager.ImageHistoryStepChanged += OnImageHistoryStepChanged;
            _steplessHistoryManager.HistoryFinished += OnHistoryFinished;
            _steplessHistoryManager.StartLocalHistory(imageEditId: _editsManager.GetEditId());
        }

        public void RefreshLightSpots()
        {
            _eventAggregator.GetEvent<StudioLightEvents.Initializing>()
                .Publish(new StudioLightInitializingEventArgs { LightSpots = _lightTab.Tabs });
        }

        /// <summary>
        /// Clearing the stored position means the next SetLightPosition for this light runs with no
        /// previous values.
        /// </summary>
        public void AddLight(int number)
        {
            _order.UpdateValue(TurnOnLight(number), true, false);
            _currentLightPositions[number] = null;
        }

        public void RemoveLight(int number)
        {
            _order.UpdateValue(TurnOffLight(number), true, false);
            _currentLightPositions[number] = null;
        }

        /// <summary>
        /// Selects the tab whose Index matches, or null if none does, only when it is not already
        /// selected. It then refreshes that tab's texture position. The first check tolerates a
        /// null _lightTab, but the assignment and the later checks do not.
        /// </summary>
        public void SetCurrentTab(int index)
        {
            if (_lightTab?.SelectedTab?.Index != index)
            {
                _lightTab.SelectedTab = _lightTab.Tabs.FirstOrDefault(i => i.Index == index);
            }

            if (_lightTab.SelectedTab != null)
            {
                SetTextureCurrentPosition(_lightTab.SelectedTab);
            }
        }

        /// <summary>
        /// Returns the lowest light number from 0 to 4 that is not in Order, or -1 when all five
        /// are on. For example, Order [3, 0] gives 1.
        /// </summary>
        public int NextLight()
        {
            var orderedLightNumber = _allLights.Where(x => !_order.Value.Contains(x)).OrderBy(y => y);

            if (!orderedLightNumber.Any())
            {
                return -1;
            }

            return orderedLightNumber.FirstOrDefault();
        }

        /// <summary>
        /// Maps a relative point to angles centred on zero. For example, X 0.75 gives 360 × 0.25 =
        /// 90, and X 0 gives -180. X feeds the AngleV_n effect and Y feeds AngleH_n.
        /// </summary>
        public void SetLightPosition(int lightIndex, Point relativePosition, bool saveToHistory)
        {
            var angleX = 360 * (relativePosition.X - 0.5);
            var angleY = 360 * (relativePosition.Y - 0.5);

            var xParam = GetDTO().GetEffect($"AngleV_{lightIndex}");
            var yParam = GetDTO().GetEffect($"AngleH_{lightIndex}");

            var effectValues = new Dictionary<IEffectDTO, double>()
            {
                [xParam] = angleX,
                [yParam] = angleY
            };

            SetEffectParameters(effectValues, _currentLightPositions[lightIndex], !saveToHistory);

            // Only calls that save to history become the baseline, so intermediate drag updates
            // are all compared against the last committed position.
            if (saveToHistory)
            {
                _currentLightPositions[lightIndex] = effectValues;
            }
        }

        public void UpdateEnablingCommonSliders()
        {
            var canBlocked = GetCommonSlidersEnabling();
            _exposure.RaiseIsEnabledChanged(canBlocked);
            _smooth.RaiseIsEnabledChanged(canBlocked);
            _lightContrast.RaiseIsEnabledChanged(canBlocked);
        }

        /// <summary>
        /// Returns false only when exactly one light is on, its Amount_n effect exists, and that
        /// effect is still unchanged. In every other case, including no lights or two or more
        /// lights, it returns true.
        /// </summary>
        private bool GetCommonSlidersEnabling()
        {
            var canBlocked = true;
            if (_order.Value.Count == 1)
            {
                EffectModel lightAmountModel = GetEffect($"Amount_{_order.Value[0]}");
                if (lightAmountModel is not null && !lightAmountModel.IsValueChanged)
                {
                    canBlocked = false;
                }
            }

            return canBlocked;
        }

        /// <summary>
        /// Works on a copy so that Order receives a new list through UpdateValue instead of being
        /// mutated in place. For example, [2, 0] plus light 4 gives [4, 2, 0].
        /// </summary>
        private List<float> TurnOnLight(int number)
        {
            var result = new List<float>(_order.Value);
            result.Insert(0, number);
            return result;
        }

        public override List<IFilterItem> GetFilterItems()
        {
            var filterItems = base.GetFilterItems();

            // This is a lazy sequence over filterItems. It is used both for the first tab and for
            // the loop below, so it is evaluated twice.
            var lightTabs = filterItems.OfType<LightTabViewModel>();

            _lightTab = lightTabs.FirstOrDefault();

            if (_lightTab is not null)
            {
                // Forwards light changes from the tab as a studio-light event on the aggregator.
                _lightTab.LightChanged += (_, e) =>
                {
                    _eventAggregator.GetEvent<StudioLightEvents.LightSpotChanged>().Publish(e);
                };
            }

            foreach (var lightTab in lightTabs.OrEmptyIfNull())
            {
                var lights = lightTab.AllLights;
                 
                // The loop index doubles as the light number, so the Texture_i data must exist for
                // every light in the tab or GetTextureModel throws.
                for (int i = 0; i < lights.Count; i++)
                {
                    var enablingSwitch = lights[i].Items.OfType<ItemsEnablingSwitchViewModel>().FirstOrDefault();
                    
                    var textureModel = GetTextureModel(i);
                    
                    var imageTexturePickerSwitchViewModel = new LightTextureLoaderViewModel(textureModel, _pathsProvider,
                        _dispatcher, _dialogCreator);
                    
                    _lightTextureLoaders.Add(imageTexturePickerSwitchViewModel);
                    
                    // Puts the texture loader first among the light's switch items.
                    enablingSwitch?.Items?.Insert(0, imageTexturePickerSwitchViewModel);
                    
                    var effectItems = enablingSwitch?.Items?.OfType<BaseEffectViewModel>().ToList();

                    if (effectItems != null)
                    {
                        var angleVV = effectItems.FirstOrDefault(x => x.Caption.Contains("TextureAngleV"));
                        var angleHV = effectItems.FirstOrDefault(x => x.Caption.Contains("TextureAngleH"));

                        // Both angle items must be found before either is removed. They are then
                        // replaced by one combined position control added at the end of the list.
                        if (angleHV != null && angleVV != null)
                        {
                            enablingSwitch.Items?.Remove(angleVV);
                            enablingSwitch.Items?.Remove(angleHV);
                            var texturePosition = new TexturePositionViewModel(angleHV.Model as EffectModel, angleVV.Model as EffectModel);
                            //Reset current position 
                            texturePosition.SetCurrentPosition();
                            enablingSwitch.Items?.Add(texturePosition);
                        }
                    }
                }
            }
            
            return filterItems;
        }

        /// <summary>
        /// Removes only the first matching entry, from a copy. A number that is not present leaves
        /// the list unchanged.
        /// </summary>
        private List<float> TurnOffLight(int number)
        {
            var result = new List<float>(_order.Value);
            result.Remove(number);
            return result;
        }

        private OptionalDataModel<string> GetTextureModel(int count)
        {
            return GetOptionalData<string>($"Texture_{count}") ?? throw new Exception("textureModel is null in AIFaceDepthFilterModel");
        }

        /// <summary>
        /// Does nothing when the tab has no enabling switch or no texture-position item.
        /// </summary>
        private void SetTextureCurrentPosition(LightViewModel tab)
        {
            var switchItem = tab.Items.OfType<ItemsEnablingSwitchViewModel>().FirstOrDefault();
            var textPosItem = switchItem?.Items.OfType<TexturePositionViewModel>().FirstOrDefault();
            textPosItem?.SetCurrentPosition();
        }

        /// <summary>
        /// Collapses before a history step is applied. The changed handler then expands again and
        /// republishes the light spots so they match the restored state.
        /// </summary>
        private void OnImageHistoryStepChanging()
        {
            Collapse?.Invoke();
        }

        private void OnImageHistoryStepChanged()
        {
            Expand?.Invoke();
            RefreshLightSpots();
        }
    }
}
