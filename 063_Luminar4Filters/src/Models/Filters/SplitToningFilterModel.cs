/*
 * Builds the split-toning sliders. Five parameters are matched by name to specialised slider view
 * models, and every other slider falls back to the base factory. Each hue slider is a dynamic
 * color slider whose ColorChanged event feeds its color into the saturation slider of the same
 * tone range. As a result, the highlights hue tints the highlights saturation slider and the
 * shadows hue tints the shadows saturation slider. The Balance parameter gets a balance slider
 * that is also given its parameter name.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces;
using Common.Filters.Interfaces;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces.Filters;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.BaseEffects;
using Luminar.Filters.ViewModels.Sliders;
using Prism.Events;

namespace Luminar4.Filters.Models.Filters;

public class SplitToningFilterModel : FilterModel
{
    /// <summary>
    /// These strings must equal the effects' ParamName values exactly. A name that does not match
    /// falls through to the default base slider.
    /// </summary>
    private const string _highlightsHue = "HighlightsHue";
    private const string _highlightsSaturation = "HighlightsSaturation";
    private const string _shadowsHue = "ShadowsHue";
    private const string _shadowsSaturation = "ShadowsSaturation";
    private const string _balance = "Balance";
    
    /// <summary>
    /// The fields are filled as CreateSliderViewModel is called for each parameter. The color
    /// handlers write into the saturation fields, so those sliders must exist before a hue color
    /// change arrives.
    /// </summary>
    private DynamicColorSliderViewModel _effectHighlightsHue;
    private DependentColorSliderViewModel _effectHighlightsSaturation;
    private DynamicColorSliderViewModel _effectShadowsHue;
    private DependentColorSliderViewModel _effectShadowsSaturation;
    
    public SplitToningFilterModel(
        IFilterDTO filter, 
        IEffectsFactory effectsFactory, 
        IEditsManager editsManager, 
        IMaskManager maskManager, 
        IFiltersAvailabilityProvider filtersAvailabilityProvider,
        IEventAggregator eventAggregator,
        IDescriptionInfoProvider descriptionInfoProvider,
        IFreemiumFeatureHelper freemiumFeatureHelper)
        : base(filter, effectsFactory, editsManager, maskManager, filtersAvailabilityProvider, 
               eventAggregator, descriptionInfoProvider, freemiumFeatureHelper)
    {
    }

    public override SliderViewModel CreateSliderViewModel(ISliderEffectModel slider, LayerInfo layerInfo)
    {
        switch (slider.ParamName)
        {
            case _highlightsHue:
                // The field is overwritten on each call for this parameter, and the handler is
                // attached to the newly created slider instance.
                _effectHighlightsHue = CreateDynamicColorSlider(slider);
                _effectHighlightsHue.ColorChanged += OnHighlightsHueColorChanged;
                return _effectHighlightsHue;
            case _highlightsSaturation:
                _effectHighlightsSaturation = CreateDependentColorSlider(slider);
                return _effectHighlightsSaturation;
            case _shadowsHue:
                _effectShadowsHue = CreateDynamicColorSlider(slider);
                _effectShadowsHue.ColorChanged += OnShadowsHueColorChanged;
                return _effectShadowsHue;
            case _shadowsSaturation:
                _effectShadowsSaturation = CreateDependentColorSlider(slider);
                return _effectShadowsSaturation;
            case _balance:
                return CreateBalanceSlider(slider);
            default:
                // Parameters not listed above get the base slider. Only this path uses layerInfo;
                // the specialised sliders are built from the effect alone.
                return base.CreateSliderViewModel(slider, layerInfo);
        }
    }

    public override List<IFilterItem> GetFilterItems()
    {
        var items = base.GetFilterItems();

        return items;
    }

    private static BalanceSliderViewModel CreateBalanceSlider(ISliderEffectModel effect)
    {
        return new BalanceSliderViewModel(effect, _balance);
    }

    private static DynamicColorSliderViewModel CreateDynamicColorSlider(ISliderEffectModel effect)
    {
        return new DynamicColorSliderViewModel(effect);
    }

    private static DependentColorSliderViewModel CreateDependentColorSlider(ISliderEffectModel effect)
    {
        return new DependentColorSliderViewModel(effect);
    }
    
    private void OnHighlightsHueColorChanged(Color color)
    {
        // Only the saturation slider's displayed Color changes here, while its value and its
        // effect are left untouched.
        _effectHighlightsSaturation.Color = color;
    }

    private void OnShadowsHueColorChanged(Color color)
    {
        _effectShadowsSaturation.Color = color;
    }
}
