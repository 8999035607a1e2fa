/*
 * Binds the lens-correction controls to the current document's composition filter. A subscription
 * made in the constructor calls SetDocument on the UI thread when a NewDocumentCreated event
 * arrives. SetDocument finds the horizontal/vertical shift sub-filter, wraps it in a renamed
 * FilterModel, and builds slider models for vertical, horizontal and aspect plus a toggle model
 * for upright, or sets all four to null if the sub-filter is absent. ModelsUpdated follows each
 * rebuild so views can recreate their items. ImageTransformChanged fires when a control's value
 * changes, and effect updates from the filters group are copied back into the matching control as
 * visual values.
 */
using Prism.Events;
using System;
using System.Linq;

using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.DataModels.Layers;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Filters.Interfaces;

using Luminar.Filters.Models;
using Luminar.Filters.Models.Effects;
using Unity;

namespace Luminar.Instruments.Models {
    public class LensCorrectionModel {
        /// <summary>
        /// Parameter names used both for GetEffect lookups in SetDocument and for matching in
        /// GetEffectModelByEffectDTO, so both places always agree on the same strings.
        /// </summary>
        private const string _verticalEffectName = "Vertical";
        private const string _horizontalEffectName = "Horizontal";
        private const string _aspectEffectName = "Aspect";
        private const string _uprightEffectName = "AutoCameraTransformCorrectionOn";

        private readonly IEffectsFactory _effectsFactory;
        private readonly IEventAggregator _eventAggregator;

        private IImageDocument _document;
        /// <summary>
        /// The CompositionHorizontalVerticalShift sub-filter of the current layer, or null when the
        /// document, layer, composition filter or sub-filter is missing.
        /// </summary>
        private IFilterDTO _lensCorrectionFilter;
        
        /// <summary>
        /// Wrapper filter shared by every control model; Reset clears it after the controls.
        /// </summary>
        private FilterModel _filterModel;
        
        public SliderModel VerticalSliderModel { get; private set; }
        public SliderModel HorizontalSliderModel { get; private set; }
        public SliderModel AspectSliderModel { get; private set; }

        public EffectModel UprightToggleButtonModel { get; private set; }

        /// <summary>
        /// Raised at the end of every SetDocument call, whether the models were rebuilt or cleared.
        /// </summary>
        public event Action ModelsUpdated;
        public event Action ImageTransformChanged;

        [InjectionConstructor]
        public LensCorrectionModel(IEffectsFactory effectsFactory, IEventAggregator eventAggregator) {
            _effectsFactory = effectsFactory;
            _eventAggregator = eventAggregator;
            Init();
        }

        /// <summary>
        /// True if any existing control reports a changed value; null models count as unchanged, so
        /// with no lens-correction filter this returns false.
        /// </summary>
        public bool IsChanged() {
            return (VerticalSliderModel?.IsValueChanged ?? false) ||
                (HorizontalSliderModel?.IsValueChanged ?? false) ||
                (AspectSliderModel?.IsValueChanged ?? false) ||
                (UprightToggleButtonModel?.IsValueChanged ?? false);
        }

        /// <summary>
        /// Resets each control model, then the wrapper filter with false as its argument; the
        /// null-conditional calls do nothing before a document with the filter has been set.
        /// </summary>
        public void Reset() {
            VerticalSliderModel?.Reset();
            HorizontalSliderModel?.Reset();
            AspectSliderModel?.Reset();
            UprightToggleButtonModel?.Reset();
            _filterModel?.Reset(false);
        }
        
        private void Init() {
            // ThreadOption.UIThread makes Prism dispatch the handler on the UI thread, so the
            // models are rebuilt on the thread that bound views read them from.
            _eventAggregator.GetEvent<NewDocumentCreated>().Subscribe(OnDocumentChanged, ThreadOption.UIThread);
        }
        
        private void OnDocumentChanged(IImageDocument document) {
            SetDocument(document);
        }

        private void SetDocument(IImageDocument document) {
            _document = document;
            // Each step is null-conditional, so a null document or a layer without the composition
            // filter yields null instead of throwing.
            _lensCorrectionFilter = _document?.CurrentLayer?.FiltersGroup
                ?.FindFilter(FilterType.Composition)
                ?.SubFilters
                ?.FirstOrDefault(x => x.FilterType == FilterType.CompositionHorizontalVerticalShift);
            if (_lensCorrectionFilter != null) {
                // A new FiltersGroupModel per document; its events are subscribed below so changes
                // made through the group reach the controls.
                var filtersGroup = new FiltersGroupModel(_document);
                _filterModel = new LensCorrectionWrapperFilterModel("Composition ᴬᴵ", filtersGroup, _lensCorrectionFilter, _document, _effectsFactory);

                var verticalEffect = _lensCorrectionFilter.GetEffect(_verticalEffectName);
                var horizontalEffect = _lensCorrectionFilter.GetEffect(_horizontalEffectName);
                var aspectEffect= _lensCorrectionFilter.GetEffect(_aspectEffectName);
                var uprightEffect = _lensCorrectionFilter.GetEffect(_uprightEffectName);

                // All control models share the wrapper filter, so edits from any control go
                // through the same FilterModel.
                VerticalSliderModel = new SliderModel(_filterModel, verticalEffect);
                HorizontalSliderModel = new SliderModel(_filterModel, horizontalEffect);
                AspectSliderModel = new SliderModel(_filterModel, aspectEffect);
                UprightToggleButtonModel = new ToggleButtonModel(_filterModel, uprightEffect);

                // All four controls forward value changes to ImageTransformChanged.
                VerticalSliderModel.ValueChanged += OnEffectValueChanged;
                HorizontalSliderModel.ValueChanged += OnEffectValueChanged;
                AspectSliderModel.ValueChanged += OnEffectValueChanged;
                UprightToggleButtonModel.ValueChanged += OnEffectValueChanged;

                filtersGroup.EffectUpdated += OnEffectUpdated;
                filtersGroup.FiltersGroupChanged += OnFilterGroupChanged;
            } else {
                // Null models tell views rebuilt on ModelsUpdated that there is nothing to show.
                VerticalSliderModel = null;
                HorizontalSliderModel = null;
                AspectSliderModel = null;
                UprightToggleButtonModel = null;
            }

            ModelsUpdated?.Invoke();
        }

        private void OnEffectValueChanged() {
            ImageTransformChanged?.Invoke();
        }

        private void OnEffectUpdated(uint layerId, uint filterId, IEffectDTO effectDTO) {
            // Only updates whose filter ID matches the wrapped filter are applied; updates to
            // other filters in the group are ignored.
            if (_filterModel.GetDTO().ID == filterId) {
                SetEffectVisualValue(effectDTO);
            }
        }

        private void OnFilterGroupChanged(uint layerId, IFiltersGroupDTO filterGroup) {
            // After a group-wide change, only effects whose IsEffectChanged is true are pushed
            // back to their controls.
            var filterGroupExceptionList = _lensCorrectionFilter.Effects.Where(x => x.IsEffectChanged());
            if (filterGroupExceptionList.HasItems()) {
                foreach (var exceptionEffect in filterGroupExceptionList) {
                    SetEffectVisualValue(exceptionEffect);
                }
            }
        }

        private EffectModel GetEffectModelByEffectDTO(IEffectDTO effectDTO) {
            // Maps an effect to its control by parameter name; for example, ParamName "Aspect"
            // returns AspectSliderModel, and an unknown name returns null, which
            // SetEffectVisualValue skips.
            switch (effectDTO.ParamName) {
                case _verticalEffectName:
                    return VerticalSliderModel;
                case _horizontalEffectName:
                    return HorizontalSliderModel;
                case _aspectEffectName:
                    return AspectSliderModel;
                case _uprightEffectName:
                    return UprightToggleButtonModel;
                default:
                    return null;
            }
        }

        private void SetEffectVisualValue(IEffectDTO effectDTO) {
            // SetVisualValue receives the effect's current value, so the control shows changes
            // made elsewhere.
            GetEffectModelByEffectDTO(effectDTO)?.SetVisualValue(effectDTO.Value);
        }
    }

    /// <summary>
    /// FilterModel whose Name and NameOriginal both return the name passed to the constructor.
    /// </summary>
    class LensCorrectionWrapperFilterModel : FilterModel {

        private readonly string _overridenName;

        public LensCorrectionWrapperFilterModel(string overridenName, FiltersGroupModel filtersGroup, IFilterDTO filter, IImageDocument document, IEffectsFactory effectsFactory) : base(filtersGroup, filter, document, effectsFactory) {
            _overridenName = overridenName;
        }

        public override string Name => _overridenName;
        public override string NameOriginal => _overridenName;
    }
}
