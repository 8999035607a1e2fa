/*
 * Turns effect models into filter-item view models for the filter panel, with subclasses supplying
 * the full item list and the optional extra tab. CreateItem does the per-effect mapping by testing
 * the model's runtime type in a fixed order. For list-based controls it first asks FilterModel for
 * the expanded data of the effect's parameter on the given layer. Slider models are built by
 * FilterModel itself. The injected collapser, settings and application info are passed only to the
 * button view models that need them.
 */
using System.Collections.Generic;
using Common.Core.Interfaces.Instruments;
using Common.Filters.Interfaces;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces;
using Common.Settings;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models.Effects;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.BaseEffects;
using Luminar.Filters.ViewModels.Buttons;

namespace Luminar.Filters.Models;

public abstract class FilterItemsFactoryBase : IFilterItemsFactory
{
    private readonly FilterModel _filterModel;
    private readonly IInstrumentCollapser _instrumentCollapser;
    private readonly ICommonSettings _commonSettings;
    private readonly IApplicationInfo _applicationInfo;

    /// <summary>
    /// One static separator instance is shared by every factory and subclass, so the same view
    /// model object can appear in several item lists.
    /// </summary>
    protected static readonly FilterSeparatorViewModel Separator = new FilterSeparatorViewModel();

    protected FilterItemsFactoryBase(FilterModel filterModel, IInstrumentCollapser instrumentCollapser, ICommonSettings commonSettings, IApplicationInfo applicationInfo)
    {
        _filterModel   = filterModel;
        _instrumentCollapser = instrumentCollapser;
        _commonSettings = commonSettings;
        _applicationInfo = applicationInfo;
    }

    /// <inheritdoc />
    public abstract List<IFilterItem> GetFilterItems();

    /// <inheritdoc />
    public abstract ExtraFilterTabViewModel? GetExtraFilterTab();

    /// <summary>
    /// Type tests run top to bottom and the first match wins, so a model type that derives from
    /// another tested type must be checked before it. A model matching no branch, or failing a data
    /// check, yields null.
    /// </summary>
    protected IFilterItem? CreateItem(IEffectModel effect, LayerInfo layerInfo)
    {
        if (effect is TitledComboBoxModel titledComboboxModel)
        {
            // The 'as' cast turns any data that is not a List<string> into null, and the combobox
            // view models receive that null as is.
            var comboboxData = _filterModel.GetExpandedFilterData(titledComboboxModel.ParamName, layerInfo) as List<string>;
            return new TitledComboboxViewModel(titledComboboxModel, comboboxData);
        }
        if (effect is ComboBoxModel comboboxModel)
        {
            var comboboxData = _filterModel.GetExpandedFilterData(comboboxModel.ParamName, layerInfo) as List<string>;
            return new ComboboxViewModel(comboboxModel, comboboxData);
        }
        if (effect is TripleButtonModel tripleButtonModel)
        {
            var values = _filterModel.GetExpandedFilterData(tripleButtonModel.ParamName, layerInfo) as List<string>;
            // With fewer than three values, or null data, no triple button is made and the model
            // continues on to the later type tests.
            if (values != null && values.Count >= 3)
            {
                return new TripleButtonViewModel(tripleButtonModel, values, layerInfo, _instrumentCollapser, _commonSettings, _applicationInfo);
            }
        }
        if (effect is RadioButtonModel radioButtonModel)
        {
            var radioButtonData = _filterModel.GetExpandedFilterData(radioButtonModel.ParamName, layerInfo) as List<string>;
            // A radio group is built only when exactly four entries are present. Any other count,
            // for example three, falls through the remaining checks.
            if (radioButtonData != null && radioButtonData.Count == 4)
            {
                return new RadioButtonViewModel(radioButtonModel, radioButtonData);
            }
        }
        if (effect is CheckBoxModel checkboxModel)
        {
            return new CheckboxViewModel(checkboxModel,layerInfo);
        }
        if (effect is ToggleButtonModel toggleButtonModel)
        {
            return new ToggleButtonViewModel(toggleButtonModel);
        }
        if (effect is AutoDevelopButtonModel autoDevelopButtonModel)
        {
            return new AutoDevelopButtonViewModel(autoDevelopButtonModel, layerInfo, _applicationInfo);
        }
        if (effect is IconToggleButtonModel iconToggleButtonModel)
        {
            return new IconButtonViewModel(iconToggleButtonModel);
        }
        if (effect is ISliderEffectModel sliderModel)
        {
            return _filterModel.CreateSliderViewModel(sliderModel, layerInfo);
        }

        return null;
    }
}
