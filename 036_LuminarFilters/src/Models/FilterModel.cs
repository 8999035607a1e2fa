using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.DTO;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Models.Instruments;
using Common.Core.Storages;
using Common.Filters.Interfaces;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Base.Parameters;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.History;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models.Effects;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.BaseEffects;
using MiplWrapper;
using Prism.Events;

namespace Luminar.Filters.Models
{
    /// <summary>
    /// The model of one tool of the tools panel. It holds the tool's filter (its effects' values)
    /// and an effect model for each effect; a control's move is sent to the current edit as a
    /// preview, its release is stored in the edit with one history step. Expanding the tool reads
    /// the values of the edit the tool works on, collapsing finishes that edit and lets go of it,
    /// so the next tool opened makes its own. The tool's hooks see the values as they come:
    /// SetDTO once the edit's values are read, UpdateEffect for each value stored or reset.
    /// </summary>
    public class FilterModel : BaseInstrumentModel, IFilterModel
    {
        private readonly IEffectsFactory _effectsFactory;
        private readonly IEditsManager _editsManager;
        private readonly IMaskManager _maskManager;
        private readonly List<EffectModel> _effects = new List<EffectModel>();
        private IFilterDTO _filter;
        private IFilterItemsFactory _filterItemsFactory;
        private MiplBlendMode? _blendModePreview;
        private bool? _isFilterApplicable;

        public FilterModel(
            IFilterDTO filter,
            IEffectsFactory effectsFactory,
            IEditsManager editsManager,
            IMaskManager maskManager,
            IFiltersAvailabilityProvider filtersAvailabilityProvider,
            IEventAggregator eventAggregator,
            IDescriptionInfoProvider descriptionInfoProvider,
            IFreemiumFeatureHelper freemiumFeatureHelper)
            : base(ToFilterType(filter), filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider)
        {
            _filter = filter;
            _effectsFactory = effectsFactory;
            _editsManager = editsManager;
            _maskManager = maskManager;
            FreemiumFeatureHelper = freemiumFeatureHelper;

            CreateEffects();
            SetIsFilterRaw();
        }

        #region Events

        /// <summary>
        /// Raised after the filter's values changed (a value stored, the edit read again, a reset).
        /// </summary>
        private readonly List<IUserAction> _userActions = new List<IUserAction>();

        public event Action FilterUpdated;

        /// <summary>
        /// Raised before a value of the filter is stored.
        /// </summary>
        public event Action BeforeValueChanged;

        /// <summary>
        /// Raised when the items of the panel must exist (the tool is expanding).
        /// </summary>
        public event Action CheckInitItems;

        /// <summary>
        /// Raised with whether the filter can be applied to the image now.
        /// </summary>
        public virtual event Action<bool> FilterApplicableChanged;

        #endregion

        #region Properties

        public virtual string NameOriginal => _filter.Name;

        public virtual string Name => NameOriginal.Translate();

        public override string EditId => _editsManager.GetEditId();

        public virtual bool IsMaskingEnabled => true;

        public virtual bool IsMenuVisible => true;

        public virtual bool AllowsSplitCompare => true;

        public virtual bool CanEnableFilter => true;

        /// <summary>
        /// Whether the edit the tool works on is a raw develop edit.
        /// </summary>
        public bool IsFilterRaw { get; private set; }

        public bool IsFilterExpand { get; private set; }

        /// <summary>
        /// Set by the tool's view model from the applicability the model reports; until then the
        /// model's own answer.
        /// </summary>
        public bool IsFilterApplicable
        {
            get => _isFilterApplicable ?? GetFilterApplicable();
            set => _isFilterApplicable = value;
        }

        /// <summary>
        /// True after the user removed the tool's edit, until the tool is expanded again.
        /// </summary>
        public bool EditRemoved { get; private set; }

        /// <summary>
        /// The mask tool the tool's masking opens with.
        /// </summary>
        public NavigationToViewEnum MaskMode { get; set; } = NavigationToViewEnum.Brush;

        public MiplBlendMode BlendMode => _blendModePreview ?? _filter.BlendMode;

        protected IFreemiumFeatureHelper FreemiumFeatureHelper { get; }

        protected IReadOnlyList<EffectModel> Effects => _effects;

        /// <summary>
        /// The layer kind the panel's items are shown for.
        /// </summary>
        protected LayerInfo? LayerInfo { get; private set; }

        #endregion

        #region Effects

        public EffectModel GetEffect(string paramName)
        {
            return _effects.FirstOrDefault(x => x.ParamName == paramName);
        }

        public EffectModel GetEffect(string paramName, string effectName)
        {
            return _effects.FirstOrDefault(x => x.ParamName == paramName && x.EffectName == effectName);
        }

        public T GetEffect<T>(string paramName) where T : EffectModel
        {
            return GetEffect(paramName) as T;
        }

        /// <summary>
        /// The effect of the parameter whose value is optional data of type T (a texture path, a
        /// curve's points, the lights' order), in the panel section of the given title.
        /// </summary>
        public OptionalDataModel<T> GetOptionalData<T>(string paramName, string titleOfExpander = null)
        {
            var effect = _effects.OfType<OptionalDataModel<T>>().FirstOrDefault(x => x.ParamName == paramName);
            effect?.SetTitleOfExpander(titleOfExpander);
            return effect;
        }

        /// <summary>
        /// The filter's texture effect; null when it has none.
        /// </summary>
        public TextureDataModel GetTexture()
        {
            return _effects.OfType<TextureDataModel>().FirstOrDefault();
        }

        public IEffectDTO GetEffectDTO(string paramName, string effectName)
        {
            return GetEffect(paramName, effectName)?.EffectData;
        }

        public IFilterDTO GetDTO()
        {
            return _filter;
        }

        /// <summary>
        /// Shows the filter's values: each effect model takes the effect of the same name.
        /// </summary>
        public virtual void SetDTO(IFilterDTO filter)
        {
            _filter = filter;
            foreach (var effect in GetAllEffects(filter))
            {
                GetEffect(effect.ParamName, effect.EffectName)?.UpdateModel(effect);
            }

            SetIsFilterRaw();
            RaiseFilterUpdated();
        }

        /// <summary>
        /// Shows one effect's value that changed outside the tool.
        /// </summary>
        public virtual void UpdateEffect(IEffectDTO effect)
        {
            GetEffect(effect.ParamName, effect.EffectName)?.UpdateModel(effect);
            RaiseFilterUpdated();
        }

        public override bool IsFilterChanged()
        {
            return IsFilterEffectsChanged() || IsFilterMaskExist();
        }

        protected internal virtual bool IsFilterEffectsChanged()
        {
            return _effects.Any(x => x.IsValueChanged);
        }

        protected bool IsFilterMaskExist()
        {
            return _editsManager.GetCurrentEditHasMask();
        }

        /// <summary>
        /// The panel's extra data for a parameter (a box's choices, a control's presets) on this
        /// kind of layer: adjustment layers take the normal data, raw layers the raw data, then the
        /// image data, then the normal data, other layers the image data, then the normal data.
        /// </summary>
        public object GetExpandedFilterData(string paramName, LayerInfo layerInfo)
        {
            var normal = GetExpandedFilterData(EffectInfoTypeEnum.Normal);
            Dictionary<string, object> data;
            if (layerInfo.LayerType == LayerTypeEnum.AdjustmentLayer)
            {
                data = normal;
            }
            else if (layerInfo.IsRaw)
            {
                data = GetExpandedFilterData(EffectInfoTypeEnum.Raw) ?? GetExpandedFilterData(EffectInfoTypeEnum.Img) ?? normal;
            }
            else
            {
                data = GetExpandedFilterData(EffectInfoTypeEnum.Img) ?? normal;
            }

            return data != null && paramName != null && data.TryGetValue(paramName, out var value) ? value : null;
        }

        #endregion

        #region Items

        public void SetFilterItemsFactory(IFilterItemsFactory filterItemsFactory)
        {
            _filterItemsFactory = filterItemsFactory;
        }

        public virtual List<IFilterItem> GetFilterItems()
        {
            return _filterItemsFactory?.GetFilterItems() ?? new List<IFilterItem>();
        }

        public virtual ExtraFilterTabViewModel GetExtraFilterTab()
        {
            return _filterItemsFactory?.GetExtraFilterTab();
        }

        public virtual SliderViewModel CreateSliderViewModel(ISliderEffectModel slider, LayerInfo layerInfo)
        {
            return new SliderViewModel(slider, layerInfo);
        }

        public void UpdateLayerInfo(LayerInfo layerInfo)
        {
            LayerInfo = layerInfo;
        }

        #endregion

        #region Expand and collapse

        /// <summary>
        /// The tool opens on the edit it works on: its items are built if they are not yet, and its
        /// values are read from that edit.
        /// </summary>
        public virtual void StartExpand()
        {
            CheckInitItems?.Invoke();
            IsFilterExpand = true;
            EditRemoved = false;
            _editsManager.SetCurrentEdit();
            ReinitDTO();
        }

        /// <summary>
        /// The mask is hidden and the edit the tool worked on is finished and let go.
        /// </summary>
        public virtual void StartCollapse()
        {
            IsFilterExpand = false;
            LeaveBlendModePreview();
            if (Settings.IsMaskVisible)
            {
                ShowHideMask(false);
            }

            _editsManager.FinishCurrentEdit();
            _editsManager.CleanCurrentEdit();
        }

        public virtual void OnFinishedCollapse()
        {
        }

        /// <summary>
        /// Reads the values of the edit the tool works on; with no edit, the defaults are shown.
        /// </summary>
        public void ReinitDTO()
        {
            SetIsFilterRaw();
            var parameters = _editsManager.GetModeCurrentEdit(GetToolDescription());
            foreach (var effect in _effects)
            {
                var parameter = FindParameter(parameters, effect);
                if (parameter != null)
                {
                    effect.SetVisualValue(ToModelValue(effect.EffectData, parameter.GetValue()));
                    if (parameter.GetOptionalData() != null)
                    {
                        effect.EffectData.OptionalData = parameter.GetOptionalData();
                    }
                }
                else
                {
                    effect.SetVisualValue(effect.Default);
                    effect.EffectData.OptionalData = effect.EffectData.OptionalDataDefault;
                }
            }

            SetDTO(_filter);
        }

        public override void OnEditUpdated()
        {
            ReinitDTO();
        }

        protected void SetIsFilterRaw()
        {
            IsFilterRaw = _editsManager.IsFilterRaw;
        }

        #endregion

        #region Values

        public void PreviewEffectParameter(IEffectDTO effect, double value, OverlayPixelsTypeEnum pixelsType)
        {
            var oldValue = ToMiplValue(effect);
            var previewValue = ToMiplValue(effect, value);
            _editsManager.SetEffectParameter(GetToolDescription(), effect.EffectName, effect.ParamName, previewValue, oldValue, true);
        }

        /// <summary>
        /// Stores the value in the edit (an edit is created for the tool if it has none), which
        /// records its history step.
        /// </summary>
        public void SetEffectParameter(IEffectDTO effect, double value, double oldValue, bool saveToHistory, bool clearCache)
        {
            BeforeValueChanged?.Invoke();
            SetDtoValue(effect, oldValue);
            var oldMiplValue = ToMiplValue(effect);
            SetDtoValue(effect, value);
            _editsManager.SetEffectParameter(GetToolDescription(), effect.EffectName, effect.ParamName, ToMiplValue(effect), oldMiplValue, false);
            StoreChange(effect);
            RaiseUserChange(effect.ParamName);
        }

        /// <summary>
        /// Stores several values at once, each against its previous value; a preview only shows
        /// them on the image.
        /// </summary>
        public void SetEffectParameters(Dictionary<IEffectDTO, double> effects, Dictionary<IEffectDTO, double> oldEffects, bool isPreview = false)
        {
            if (effects == null || effects.Count == 0)
            {
                return;
            }

            if (isPreview)
            {
                var previewParameters = effects.Select(pair => Tuple.Create(pair.Key.EffectName, pair.Key.ParamName, ToMiplValue(pair.Key, pair.Value))).ToList();
                var currentParameters = effects.Keys.Select(effect => Tuple.Create(effect.EffectName, effect.ParamName, ToMiplValue(effect))).ToList();
                _editsManager.SetEffectParameters(GetToolDescription(), previewParameters, currentParameters, true);
                return;
            }

            BeforeValueChanged?.Invoke();

            var parameters = new List<Tuple<string, string, float>>();
            var oldParameters = new List<Tuple<string, string, float>>();
            foreach (var pair in effects)
            {
                var effect = pair.Key;
                if (oldEffects != null && oldEffects.TryGetValue(effect, out var oldValue))
                {
                    SetDtoValue(effect, oldValue);
                }

                oldParameters.Add(Tuple.Create(effect.EffectName, effect.ParamName, ToMiplValue(effect)));
                SetDtoValue(effect, pair.Value);
                parameters.Add(Tuple.Create(effect.EffectName, effect.ParamName, ToMiplValue(effect)));
                effect.ChangeState();
                GetEffect(effect.ParamName, effect.EffectName)?.SetVisualValue(pair.Value);
            }

            _editsManager.SetEffectParameters(GetToolDescription(), parameters, oldParameters, false);
            ChangeFilterState();
            foreach (var effect in effects.Keys)
            {
                UpdateEffect(effect);
                RaiseUserChange(effect.ParamName);
            }
        }

        /// <summary>
        /// The hooked actions (the tutorial's) are told of each parameter the user sets, until
        /// they are unhooked.
        /// </summary>
        public void HookUserChange(IUserAction userAction)
        {
            if (userAction != null && !_userActions.Contains(userAction))
            {
                _userActions.Add(userAction);
            }
        }

        public void UnHookUserChange(IUserAction userAction) => _userActions.Remove(userAction);

        private void RaiseUserChange(string paramName)
        {
            foreach (var userAction in _userActions.ToList())
            {
                userAction.EffectParameterChanged(paramName);
            }
        }

        public void PreviewSetOptionalData(IEffectDTO effect, object optionalData)
        {
            _editsManager.SetEffectOptionalDataParameter(GetToolDescription(), effect.EffectName, effect.ParamName, optionalData, effect.OptionalData, true);
        }

        /// <summary>
        /// Stores the effect's optional data (already set on it) against the previous data.
        /// </summary>
        public void SetOptionalDataEffect(IEffectDTO effect, object oldOptionalData, bool saveToHistory)
        {
            BeforeValueChanged?.Invoke();
            _editsManager.SetEffectOptionalDataParameter(GetToolDescription(), effect.EffectName, effect.ParamName, effect.OptionalData, oldOptionalData, false);
            StoreChange(effect);
        }

        /// <summary>
        /// The description of the optional data changed (its shown name); the value is unchanged.
        /// </summary>
        public void SetOptionalDataInfoEffect(IEffectDTO effect)
        {
            RaiseFilterUpdated();
        }

        /// <summary>
        /// Writes values obtained for an edit (an automatic adjustment) into that edit when it is
        /// the one the tool works on, the given effect switched on with them, as one history step.
        /// </summary>
        public void SetParametersForEdit(string editId, Dictionary<string, List<IParameter>> parameters, EffectModel effectModel)
        {
            if (editId != EditId || parameters == null)
            {
                return;
            }

            var values = new Dictionary<IEffectDTO, double>();
            var oldValues = new Dictionary<IEffectDTO, double>();
            foreach (var effect in _effects)
            {
                var parameter = FindParameter(parameters, effect);
                if (parameter != null)
                {
                    values[effect.EffectData] = ToModelValue(effect.EffectData, parameter.GetValue());
                    oldValues[effect.EffectData] = effect.Value;
                }
            }

            if (effectModel != null)
            {
                values[effectModel.EffectData] = effectModel.MaxValue;
                oldValues[effectModel.EffectData] = effectModel.Value;
            }

            SetEffectParameters(values, oldValues);
        }

        /// <summary>
        /// Creates an edit for the tool if it has none yet.
        /// </summary>
        public bool CreateEditIfNeed()
        {
            return _editsManager.CreateEditIfNeed(GetToolDescription());
        }

        public void RecordEditAction(Func<Task> undo, Func<Task> redo)
        {
            _editsManager.RecordEditAction(undo, redo);
        }

        #endregion

        #region Reset, delete, remove

        /// <summary>
        /// Returns every value of the tool's edit to its default.
        /// </summary>
        public virtual void Reset()
        {
            _editsManager.ResetCurrentEdit(GetToolDescription(), false);
            ResetEffects();
            RaiseFilterUpdated();
        }

        /// <summary>
        /// Resets the tool's edit and lets the tool go of it.
        /// </summary>
        public virtual void Delete()
        {
            _editsManager.ResetCurrentEdit(GetToolDescription(), true);
            ResetEffects();
            OnDeleted();
            RaiseFilterUpdated();
        }

        /// <summary>
        /// Removes the tool's edit from the layer.
        /// </summary>
        public void RemoveEdit()
        {
            _editsManager.RemoveCurrentEdit();
            EditRemoved = true;
            ResetEffects();
            OnDeleted();
            RaiseFilterUpdated();
        }

        public virtual void OnDeleted()
        {
        }

        #endregion

        #region Mask, compare, blend mode, enabling

        public void ShowHideMask(bool isActive)
        {
            Settings.IsMaskVisible = isActive;
            _maskManager?.SetShowMask(isActive);
        }

        /// <summary>
        /// An edit must exist before its mask is drawn.
        /// </summary>
        public override void PrepareModelForEditMask()
        {
            CreateEditIfNeed();
        }

        /// <summary>
        /// The image is shown without the tool's edit while compare is on.
        /// </summary>
        public void QuickCompareOn()
        {
            _editsManager.DisableCurrentEdit();
        }

        public void QuickCompareOff()
        {
            _editsManager.EnableCurrentEdit();
        }

        public virtual void UpdateEnabled(bool isEnable)
        {
            if (isEnable)
            {
                _editsManager.EnableCurrentEdit();
            }
            else
            {
                _editsManager.DisableCurrentEdit();
            }

            RaiseFilterUpdated();
        }

        /// <summary>
        /// A blend mode hovered in the list is shown until another is chosen or the list is left;
        /// a chosen one is kept.
        /// </summary>
        public virtual void SetBlendMode(MiplBlendMode blendMode, bool isChangedByUser = false)
        {
            if (isChangedByUser)
            {
                _blendModePreview = null;
                if (_filter is FilterDTO filter && filter.BlendMode != blendMode)
                {
                    filter.BlendMode = blendMode;
                    filter.IsBlendModeChanged = true;
                    filter.ChangeState();
                }
            }
            else
            {
                _blendModePreview = blendMode;
            }

            RaiseFilterUpdated();
        }

        public void LeaveBlendModePreview()
        {
            if (_blendModePreview.HasValue)
            {
                _blendModePreview = null;
                RaiseFilterUpdated();
            }
        }

        #endregion

        #region Applicability

        protected virtual bool GetFilterApplicable()
        {
            return CanEnableFilter;
        }

        protected virtual void RaiseIsApplicableChanged(bool isApplicable)
        {
            FilterApplicableChanged?.Invoke(isApplicable);
        }

        #endregion

        public override void SendAnalyticsEvent(AnalyticsEventsEnum analyticsEvent, object additionalData = null)
        {
            _editsManager.SendAnalyticsEvent(analyticsEvent, additionalData);
        }

        protected void RaiseFilterUpdated()
        {
            FilterUpdated?.Invoke();
        }

        protected void RaiseCheckInitItems()
        {
            CheckInitItems?.Invoke();
        }

        /// <summary>
        /// The name of the history step that storing the effect's value makes; null: the edit's
        /// own name.
        /// </summary>
        protected virtual IHistoryNameBuilder GetIHistoryStepBuilder(IEffectDTO effect)
        {
            return null;
        }

        /// <summary>
        /// The tool's effects, named by their engine effects.
        /// </summary>
        protected ToolDescription GetToolDescription()
        {
            return new ToolDescription(_effects.Select(x => x.EffectName).Where(x => x != null).Distinct().ToList(), NameOriginal);
        }

        /// <summary>
        /// The edit records the history step of a stored value itself.
        /// </summary>
        private void StoreChange(IEffectDTO effect)
        {
            effect.ChangeState();
            ChangeFilterState();
            UpdateEffect(effect);
        }

        private void ChangeFilterState()
        {
            (_filter as FilterDTO)?.ChangeState();
        }

        private void ResetEffects()
        {
            foreach (var effect in _effects)
            {
                effect.Reset();
                UpdateEffect(effect.EffectData);
            }
        }

        private void CreateEffects()
        {
            foreach (var effect in GetAllEffects(_filter))
            {
                if (_effectsFactory?.CreateEffect(effect, this) is EffectModel effectModel)
                {
                    _effects.Add(effectModel);
                }
            }
        }

        private Dictionary<string, object> GetExpandedFilterData(EffectInfoTypeEnum effectInfoType)
        {
            return FilterExpandedCollection.GetFilterExpandedData(_filter.FilterType, effectInfoType) as Dictionary<string, object>;
        }

        private static IEnumerable<IEffectDTO> GetAllEffects(IFilterDTO filter)
        {
            var effects = filter?.Effects ?? Enumerable.Empty<IEffectDTO>();
            var subFilters = filter?.SubFilters ?? Enumerable.Empty<IFilterDTO>();
            return effects.Concat(subFilters.SelectMany(GetAllEffects));
        }

        private static IParameter FindParameter(Dictionary<string, List<IParameter>> parameters, EffectModel effect)
        {
            if (parameters == null || effect.EffectName == null || !parameters.TryGetValue(effect.EffectName, out var list))
            {
                return null;
            }

            return list?.FirstOrDefault(x => x.GetName() == effect.ParamName);
        }

        private static void SetDtoValue(IEffectDTO effect, double value)
        {
            if (effect is EffectDTO dto)
            {
                dto.Value = value;
            }
        }

        /// <summary>
        /// The value the engine takes for the effect's value.
        /// </summary>
        private static float ToMiplValue(IEffectDTO effect)
        {
            return effect.ConverterToMipl?.Invoke(effect) ?? (float)effect.Value;
        }

        private static float ToMiplValue(IEffectDTO effect, double value)
        {
            var current = effect.Value;
            SetDtoValue(effect, value);
            var result = ToMiplValue(effect);
            SetDtoValue(effect, current);
            return result;
        }

        private static double ToModelValue(IEffectDTO effect, float miplValue)
        {
            return effect.ConverterToModel?.Invoke(miplValue, effect) ?? miplValue;
        }

        /// <summary>
        /// The tool kind is the filter of the same identifier.
        /// </summary>
        private static FilterType ToFilterType(IFilterDTO filter)
        {
            return filter?.FilterType.ToFilterType() ?? default;
        }
    }
}
