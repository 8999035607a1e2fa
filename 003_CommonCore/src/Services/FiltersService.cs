/*
 * Applies filter edits to a document's layers through the layers manager and records each
 * committed edit as a localized, named step in the history service. In each method that records a
 * step, the layer change runs first and `AddStep` follows. Preview calls, selection, opacity,
 * wrapping and the `UpdateEffect` overload without a filter name only touch the layers manager and
 * add no step. Effects are found by parameter name, searching sub-filters recursively. Temperature
 * and tint picking turns a pixel colour or a position into `TemperatureTintData` and pushes both
 * values through `UpdateEffect`.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.History;
using Common.Core.Models.History;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Localizer.Helpers;
using MiplWrapper;
using Filters = Common.Infrastructure.Enums.Filters;
using PixelRGBFloat = Common.ImageProcessing.Primitives.PixelRGBFloat;

namespace Common.Core.Services
{
    public class FiltersService
    {
        /// <summary>
        /// Upper bound used by `CanAddFilter`; only filters with `IsHidden` false count toward it.
        /// </summary>
        private static int MaxFiltersCount => 50;
        private HistoryService _historyService;
        private ILayersManager _layersManager;
        private readonly IHistoryStepNamesProvider _stepNamesProvider;

        public FiltersService(HistoryService historyService, ILayersManager layersManager, IHistoryStepNamesProvider stepNamesProvider)
        {
            _historyService = historyService ?? throw new ArgumentNullException(nameof(historyService));
            _layersManager = layersManager ?? throw new ArgumentNullException(nameof(layersManager));
            _stepNamesProvider = stepNamesProvider ?? throw new ArgumentNullException(nameof(stepNamesProvider));
        }

        /// <summary>
        /// `SetFiltersAmount` writes amounts to history as whole percents, so this default of 1
        /// would read there as 100.
        /// </summary>
        public int DefaultAmount => 1;

        public void DeleteFilter(IImageDocument document, IFilterDTO filter, CancellationToken cancellationToken)
        {
            // The DTO must also be an `IFilterMIPL`, or this cast throws `InvalidCastException`.
            // The name is read before removal and only used afterwards for the history text.
            var filterID = ((IFilterMIPL)filter).ID;
            var filterName = filter.Name;

            _layersManager.RemoveFilter(document, filterID, cancellationToken);
            var historyStepDescription = _stepNamesProvider.GetDeleteFilterText(filterName);
            _historyService.AddStep(historyStepDescription, cancellationToken);
        }

        public void DeleteAllFilters(IImageDocument document, ILayer layer, CancellationToken cancellationToken)
        {
            // Switches the UI to the Filters module, then pumps pending Windows Forms messages so
            // the switch is processed before every filter of the layer is removed.
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Filters);

            System.Windows.Forms.Application.DoEvents();

            _layersManager.RemoveAllFilter(document, layer.ID, cancellationToken);
            // The step text uses the name of the `layer` argument, the same layer whose ID was
            // passed for removal.
            var historyStepDescription = _stepNamesProvider.DeleteAllFiltersText(layer.Name);
            _historyService.AddStep(historyStepDescription, cancellationToken);
        }

        public void AddFilter(IImageDocument document, string filterIdentifier, string filterName)
        {
            // Identifier-based add; the step text is the translated template "{0}: Added Filter"
            // filled with the display name supplied by the caller.
            _layersManager.AddFilter(document, filterIdentifier);
            var historyStepDescription = string.Format(TranslatorExtension.Translate("{0}: Added Filter"), filterName);
            _historyService.AddStep(historyStepDescription, document.CancellationToken);
        }

        public void AddFilter(IImageDocument document, IFilterDTO filter, ushort position)
        {
            // The target layer comes from the filter's parent via the `IFilterMIPL` cast, and the
            // step is labelled as setting a preset rather than adding a filter.
            var layerID = ((IFilterMIPL)filter).Parent.LayerID;
            _layersManager.AddFilter(document, layerID, filter.Name, null);
            var historyStepDescription = string.Format(TranslatorExtension.Translate("{0}: Set Preset"), filter.Name);
            _historyService.AddStep(historyStepDescription, document.CancellationToken);
        }

        public void ResetFilter(IImageDocument document, IFilterDTO filter, bool saveHistory = true)
        {
            // Uses `ParentLayerID` and `ID` straight from the DTO; callers pass `saveHistory`
            // false to reset without leaving a history step.
            _layersManager.ResetFilter(document, filter.ParentLayerID, filter.ID, document.CancellationToken);
            if (saveHistory)
            {
                var historyStepDescription = string.Format(TranslatorExtension.Translate("{0}: Reset"), filter.Name);
                _historyService.AddStep(historyStepDescription, document.CancellationToken);
            }
        }

        public void SetBlendMode(IImageDocument document, uint layerID, IFilterDTO filter, MiplBlendMode blendMode)
        {
            _layersManager.SetFilterBlendMode(document, layerID, filter.ID, blendMode);
            var historyStepDescription = string.Format(TranslatorExtension.Translate("{0}: Blend"), filter.Name);
            // The translated blend mode name is passed as a separate third argument rather than
            // being merged into the description.
            _historyService.AddStep(
                historyStepDescription,
                document.CancellationToken,
                TranslatorExtension.Translate(blendMode.ToString()));
        }

        public void ResetAllFilters(IImageDocument document, string layerName)
        {
            // Always resets the document's current layer; `layerName` is only used for the step
            // text, so it should name that same layer.
            _layersManager.ResetAllFilters(document, document.CurrentLayer.ID, document.CancellationToken);
            var historyStepDescription = string.Format(TranslatorExtension.Translate("{0}: Filters resetted"), layerName);
            _historyService.AddStep(historyStepDescription, document.CancellationToken);
        }

        public void SelectedFilter(IImageDocument document, IFilterDTO filter)
        {
            var filterID = ((IFilterMIPL)filter).ID;
            // Selection changes only the layers manager state and is never recorded in history.
            _layersManager.SelectFilter(document, filterID);
        }

        public void SetFilterOpacity(IImageDocument document, uint layerID, uint filterID, double opacity)
        {
            // Commits opacity without a history step, unlike most other committing setters here.
            _layersManager.SetFilterOpacity(document, layerID, filterID, opacity);
        }

        public void SetFiltersAmount(IImageDocument document, ILayer target, double newAmount)
        {
            _layersManager.SetFiltersAmount(document, target, newAmount);
            // The amount is shown as a truncated percent, for example 0.756 gives 75, giving text
            // like "Layer 1: Filters Amount + 75". The name comes from the current layer, not from
            // `target`.
            _historyService.AddStep($"{document.CurrentLayer.Name}{TranslatorExtension.Translate(": Filters Amount + ") }{(int)(newAmount * 100)}", document.CancellationToken);
        }

        public void SetFilterEnabled(IImageDocument document, uint layerID, uint filterID, string filterName, bool isEnable)
        {
            _layersManager.SetFilterEnabled(document, layerID, filterID, isEnable);
            // Picks the Enabled or Disabled template according to the new state before filling in
            // the filter name.
            var historyStepDescription = string.Format(isEnable ?
                TranslatorExtension.Translate("{0}: Enabled") :
                TranslatorExtension.Translate("{0}: Disabled"), filterName);
            _historyService.AddStep(historyStepDescription, document.CancellationToken);
        }

        public void SetFilterWrapped(IImageDocument document, uint layerID, uint filterID, bool isFilterWrapped)
        {
            // Changes the wrapped flag with no history step.
            _layersManager.SetFilterWrapped(document, layerID, filterID, isFilterWrapped);
        }

        public void PreviewUpdateOpacity(IImageDocument document, uint layerID, uint filterID, double newOpacity)
        {
            // Preview only: shows the new opacity without committing it or touching history.
            _layersManager.PreviewSetOpacityFilter(document, layerID, filterID, newOpacity);
        }

        public void PreviewUpdateFiltersAmount(IImageDocument document, ILayer target, double newAmount)
        {
            // Preview counterpart of `SetFiltersAmount`; adds no history step.
            _layersManager.PreviewSetFiltersAmount(document, target, newAmount);
        }

        public void ReorderFilter(IImageDocument document, IFilterDTO filter, IFilterDTO moveOverFilter)
        {
            // Works on the current layer's filter list. `filters` is re-read after the move, so it
            // must reflect the new order.
            var filters = document.CurrentLayer.FiltersGroup.Filters;
            var filterId = ((IFilterMIPL)filter).ID;
            var targetFilter = moveOverFilter;
            if (targetFilter.IsFilterUnchangeable)
            {
                // A filter marked unchangeable cannot be a drop target, so the target is moved to
                // the first changeable filter after the leading run of unchangeable ones. Both
                // `SkipWhile` calls only drop a leading run. For example, with [A fixed, B fixed,
                // C, D] and a drop over A or B, the target becomes C.
                targetFilter = filters
                    .SkipWhile(x => x.ID == moveOverFilter.ID)
                    .SkipWhile(x => x.IsFilterUnchangeable)
                    .FirstOrDefault();
            }

            // If no changeable filter exists, or the target is the dragged filter itself, nothing
            // moves and no step is added.
            if (targetFilter != null && targetFilter.ID != filterId)
            {
                _layersManager.MoveFilter(document, filterId, targetFilter.ID);
                var changedFilter = filters.FirstOrDefault(x => x.ID == filterId);

                // The position is 1-based: `IndexOf` + 1. If the filter is not found after the
                // move, the name is null and the position shows 0.
                var historyStepDescription = string.Format(TranslatorExtension.Translate("{0}: Moved to Position    {1}"), changedFilter?.Name, filters.IndexOf(changedFilter) + 1);
                _historyService.AddStep(historyStepDescription, document.CancellationToken);
            }
        }

        public bool CanAddFilter(IImageDocument document)
        {
            // Counts only visible filters, so a layer with 49 visible and any number of hidden
            // filters can still take one more, while 50 visible blocks it.
            return _layersManager != null && document.CurrentLayer.FiltersGroup.Filters.Count(f => !f.IsHidden) < MaxFiltersCount;
        }

        public void SetOptionalDataEffect(IImageDocument document, string filterName, Filters filterType, IEffectDTO effect, bool saveToHistory = true)
        {
            // The optional data is always applied; `saveToHistory` only controls whether a step is
            // recorded.
            _layersManager.SetParameterOptionalData(document, effect, effect.OptionalData, document.CancellationToken);

            if (!saveToHistory)
            {
                return;
            }

            // DCP filters record the filter name as the description and `OptionalDataInfo` as the
            // value, which becomes null when that info is not a string.
            if (filterType == Filters.DCP)
            {
                _historyService.AddStep(
                    filterName,
                    document.CancellationToken,
                    effect.OptionalDataInfo as string);
                return;
            }

            var stepHistoryInfoOptionalData = GetHistoryInfoOptionalData(filterType);
            // Builds text of the form "filter: effect: info". For filter types without info text,
            // this leaves a trailing ": " with nothing after it.
            var historyStepDescription = filterName + ": " + effect.Name + ": " + stepHistoryInfoOptionalData;
            _historyService.AddStep(historyStepDescription, document.CancellationToken);
        }

        public void PreviewSetOptionalData(IImageDocument document, IEffectDTO effect, object newOptionalData)
        {
            // Preview only; nothing is committed to history.
            _layersManager.PreviewSetOptionalData(document, effect, newOptionalData);
        }

        public void SetParameterOptinalDataInfo(IImageDocument document, IEffectDTO effect)
        {
            // Commits the effect's own current `OptionalDataInfo` back through the layers manager,
            // without a history step.
            _layersManager.SetParameterOptionalDataInfo(document, effect, effect.OptionalDataInfo);
        }

        public void SetTemperatureTintFromPixel(IImageDocument document, IFilterDTO filter, PixelRGBFloat pixel)
        {
            // Entry point that takes a sampled colour; the position-based overload below differs
            // only in how `TemperatureTintData` is obtained.
            var temperatureTint = _layersManager.GetTemperatureTint(document, pixel);
            SetTemperatureTintFromPixel(document, filter, temperatureTint);
        }

        public void SetTemperatureTintFromPixel(IImageDocument document, IFilterDTO filter, Point pixelPosition)
        {
            var temperatureTint = _layersManager.GetTemperatureTint(document, pixelPosition);
            SetTemperatureTintFromPixel(document, filter, temperatureTint);
        }

        private void SetTemperatureTintFromPixel(IImageDocument document, IFilterDTO filter, TemperatureTintData temperatureTint)
        {
            // A null result means no temperature or tint could be derived, and the filter is left
            // unchanged.
            if (temperatureTint == null)
            {
                return;
            }
            // Temperature is converted from the picker scale to the model scale by
            // `FiltersHelper`, while tint is used as returned. Each effect is looked up
            // separately, a missing one is skipped, and each successful update records its own
            // history step.
            var temperatureEffect = GetEffect(filter, "Temperature");
            if (temperatureEffect != null)
            {
                UpdateEffect(document, filter.Name, temperatureEffect, FiltersHelper.ConvertTemperatureForPickerToModel(temperatureTint.Temperature));
            }

            var tintEffect = GetEffect(filter, "Tint");
            if (tintEffect != null)
            {
                UpdateEffect(document, filter.Name, tintEffect, temperatureTint.Tint);
            }
        }

        public void UpdateEffect(IImageDocument document, string filterName, IEffectDTO effect, double newValue, bool saveToHistory = true)
        {
            // `SetEffectParameter` runs first in the `&&`, so the value is applied even when
            // `saveToHistory` is false. A step is recorded only if that call reports true.
            if (_layersManager.SetEffectParameter(document, effect, newValue) && saveToHistory)
            {
                SetEffectUpdatedHistoryStep(document, filterName, effect, newValue);
            }
        }

        public void UpdateEffect(IImageDocument document, IEffectDTO effect, double newValue)
        {
            // Applies the value with no history step and ignores the returned flag.
            _layersManager.SetEffectParameter(document, effect, newValue);
        }

        private void SetEffectUpdatedHistoryStep(IImageDocument document, string filterName, IEffectDTO effect, double value)
        {
            var stepDescription = filterName + ": " + effect.Name;
            // Uses the effect's own formatter when present. Otherwise it falls back to
            // invariant-culture text, so 0.5 is written "0.5" even under a locale that uses a
            // decimal comma.
            var historyValue = effect.GetHistoryValue != null ? effect.GetHistoryValue?.Invoke(value) : value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            _historyService.AddStep(
                stepDescription,
                document.CancellationToken,
                historyValue);
        }

        public void UpdateEffects(IImageDocument document, string filterName, string stepDescription, IList<(IEffectDTO, double)> effectValuePairs)
        {
            _layersManager.SetEffectsParameters(document, effectValuePairs);
            // Batch update recorded as one step: `filterName` is the description and
            // `stepDescription` fills the value slot.
            _historyService.AddStep(
                filterName,
                document.CancellationToken,
                stepDescription);
        }

        public void PreviewUpdateEffect(IImageDocument document, IEffectDTO effect, double nextValue, OverlayPixelsTypeEnum pixelsType = OverlayPixelsTypeEnum.SelectedPixels)
        {
            // Preview defaults to the selected-pixels overlay unless the caller chooses another
            // pixel type.
            _layersManager.PreviewSetEffectParameter(document, effect, nextValue, pixelsType);
        }

        public void PreviewUpdateEffects(IImageDocument document, IList<(IEffectDTO, double)> effectValuePairs)
        {
            _layersManager.PreviewSetEffectsParameters(document, effectValuePairs);
        }

        private string GetHistoryInfoOptionalData(Filters filterType)
        {
            // Only image overlay, curves and LUT filters have info text; every other type yields
            // an empty string.
            switch (filterType)
            {
                case Filters.ImageOverlay:
                    return TranslatorExtension.Translate("Set texture");
                case Filters.Curves:
                    return TranslatorExtension.Translate("Curve Modified");
                case Filters.LUT:
                    return TranslatorExtension.Translate("Set lut file");
            }

            return string.Empty;
        }

        private IEffectDTO GetEffect(IFilterDTO filter, string effectName)
        {
            // Depth-first search: the filter's own `Effects` are checked first, then each
            // sub-filter in order, recursively. The first match wins. For example, if "Tint" is
            // absent on the filter but present in its second sub-filter, that sub-filter's effect
            // is returned.
            var effect = filter.Effects.FirstOrDefault(eff => eff.ParamName == effectName);
            // A match found here, or a null `SubFilters`, ends the search for this branch.
            if (effect != null || filter.SubFilters == null)
            {
                return effect;
            }

            foreach (var subFilter in filter.SubFilters)
            {
                effect = GetEffect(subFilter, effectName);
                if (effect != null)
                {
                    return effect;
                }
            }

            return null;
        }
    }
}
