/*
 * Builds the filter panel's list of UI items for one filter from a layout description keyed by the
 * filter's type. Each layout group's rows are flattened into one sequence with margin items
 * between entries and rows, then added either flat or wrapped in an expandable item, and the same
 * path fills an optional extra tab. Each layout item is dispatched by its runtime type to a method
 * that builds a matching view model. Tab groups, light tabs and enabling switches recurse back
 * through that dispatch, so nested children carry the same expander title. Effect models come from
 * the shared filter model and are tagged with that title.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Core.DataModels.Layers;
using Common.Core.Models.Instruments;
using Common.Core.Models.Picker;
using Common.Filters.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.ValueObjects.Id;
using Common.Localizer;
using Common.Settings;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.Models.Effects;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.BaseEffects;
using Luminar.Filters.ViewModels.Base;
using Luminar.Filters.ViewModels.Buttons;
using Luminar4.Filters.ViewModels;
using Prism.Events;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.ApplicationEnvironment;
using Luminar5.Core.Effects.EffectsLayout.DataModels;
using Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems;

namespace Luminar5.Core.Filters.Factories
{
    public class L5FilterItemsFactory : FilterItemsFactoryBase
    {
        /// <summary>
        /// Shared with every view model built here; effect models and optional data are looked up
        /// in it by parameter name.
        /// </summary>
        private readonly FilterModel _filterModel;
        private readonly EffectsLayoutInfo _layoutInfo;
        private readonly IDialogCreator _dialogCreator;
        private readonly IImageComposerStorage _composerStorage;
        private readonly IPathsProvider _pathsProvider;
        private readonly IHistogramManager _histogramManager;
        private readonly PickerModel _pickerModel;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDispatcher _dispatcher;

        /// <summary>
        /// Only stores dependencies; the filter model is also handed to the base class, which
        /// supplies the shared separator item used by the dispatch at the end of this class.
        /// </summary>
        public L5FilterItemsFactory(FilterModel filterModel,
                                    EffectsLayoutInfo layoutInfo,
                                    IDialogCreator dialogCreator,
                                    IImageComposerStorage composerStorage,
                                    IPathsProvider pathsProvider,
                                    IHistogramManager histogramManager,
                                    PickerModel pickerModel,
                                    IEventAggregator eventAggregator,
                                    IInstrumentCollapser instrumentCollapser,
                                    ICommonSettings commonSettings,
                                    IApplicationInfo applicationInfo,
                                    IDispatcher dispatcher) : base(filterModel, instrumentCollapser, commonSettings, applicationInfo)
        {
            _filterModel = filterModel;
            _layoutInfo = layoutInfo;
            _dialogCreator = dialogCreator;
            _composerStorage = composerStorage;
            _pathsProvider = pathsProvider;
            _histogramManager = histogramManager;
            _pickerModel = pickerModel;
            _eventAggregator = eventAggregator;
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Walks the layout groups registered for the current filter type and builds the items in
        /// layout order.
        /// </summary>
        public override List<IFilterItem> GetFilterItems()
        {
            List<IFilterItem> filterItems = new List<IFilterItem>();
            FilterType filterType = _filterModel.FilterType;

            foreach (LayoutItemsGroup item in _layoutInfo.EffectsLayout[filterType])
            {
                // Flattens a group's rows, using Intersperse to put a Half margin between entries
                // in a row and an Original margin between rows; for rows [[A, B], [C]] the result
                // is A, Half, B, Original, C.
                List<LayoutItem> uiElements = item.Children.Select(list => list.Intersperse<LayoutItem>(new MarginLayoutItem(MarginItemsEnum.Half)))
                                                  .Intersperse<IEnumerable<LayoutItem>>(new MarginLayoutItem(MarginItemsEnum.Original).ToSingleItemList())
                                                  .SelectMany(list => list).ToList();

                // Each group ends with a HalfAndHalf margin, so consecutive groups are spaced
                // apart even when flattened into one list.
                uiElements.Add(new MarginLayoutItem(MarginItemsEnum.HalfAndHalf));

                // Non-expandable groups are added inline, and their effects get an empty expander
                // title.
                if (item.IsExpandable is false)
                {
                    filterItems.AddRange(CreateFilterItems(uiElements, string.Empty));
                }
                else
                {
                    // isFirst is true only while nothing has been added yet, so an inline group
                    // placed before this expander makes it not first.
                    filterItems.Add(CreateExpandableFilterItem(uiElements,
                                                               item.Title,
                                                               _filterModel.NameOriginal,
                                                               item.IsExpanded,
                                                               filterItems.Any() is false));
                }
            }

            return filterItems;
        }
        
        /// <summary>
        /// Returns a tab built from the first layout group whose ExtraFilterTab has children, or
        /// null when no group has one.
        /// </summary>
        public override ExtraFilterTabViewModel GetExtraFilterTab()
        {
            FilterType filterType = _filterModel.FilterType;
            // The null-conditional check skips groups with no extra tab as well as extra tabs
            // whose Children is null.
            var extraFilterTabItems = _layoutInfo.EffectsLayout[filterType].FirstOrDefault(x => x.ExtraFilterTab?.Children != null);

            if (extraFilterTabItems != null)
            {
                List<IFilterItem> filterItems = new List<IFilterItem>();

                // Uses the same flattening and expandable logic as GetFilterItems, but isFirst is
                // judged only against the items already in this tab.
                foreach (LayoutItemsGroup item in extraFilterTabItems.ExtraFilterTab.Children)
                {
                    List<LayoutItem> uiElements = item.Children.Select(list => list.Intersperse<LayoutItem>(new MarginLayoutItem(MarginItemsEnum.Half)))
                                                      .Intersperse<IEnumerable<LayoutItem>>(new MarginLayoutItem(MarginItemsEnum.Original).ToSingleItemList())
                                                      .SelectMany(list => list).ToList();
                    
                    uiElements.Add(new MarginLayoutItem(MarginItemsEnum.HalfAndHalf));

                    if (item.IsExpandable is false)
                    {
                        filterItems.AddRange(CreateFilterItems(uiElements, string.Empty));
                    }
                    else
                    {
                        filterItems.Add(CreateExpandableFilterItem(uiElements,
                                                                   item.Title,
                                                                   _filterModel.NameOriginal,
                                                                   item.IsExpanded,
                                                                   filterItems.Any() is false));
                    }
                }

                return new ExtraFilterTabViewModel(filterItems, extraFilterTabItems.ExtraFilterTab.Title);
            }

            // Callers must handle null, which means the filter has no extra tab.
            return null;
        }

        /// <summary>
        /// Children are built with the group title as the expander title, so their effect models
        /// are tagged with the section they appear in.
        /// </summary>
        private IFilterItem CreateExpandableFilterItem(List<LayoutItem> uiElements,
                                                       string title,
                                                       string parentFilterNameOriginal,
                                                       bool isExpanded,
                                                       bool isFirst)
        {
            return new ExpandableFilterItemViewModel(CreateFilterItems(uiElements, title),
                                                     _filterModel,
                                                     title,
                                                     parentFilterNameOriginal,
                                                     isExpanded,
                                                     isFirst);
        }

        /// <summary>
        /// One layout effect yields two candidate items, one for the raw layer and one for the JPG
        /// layer, looked up by NameRaw and Name. A lookup can return null, and the dispatch below
        /// removes null items with WhereNotNull.
        /// </summary>
        private IEnumerable<IFilterItem> CreateItems(Effect effect, string titleOfExpander)
        {
            string parameterName = effect.ParameterName;

            yield return CreateItem(GetEffectModel(parameterName, effect.NameRaw, titleOfExpander), DefaultLayerInfo.RawLayerInfo);
            yield return CreateItem(GetEffectModel(parameterName, effect.Name, titleOfExpander), DefaultLayerInfo.JpgLayerInfo);
        }

        /// <summary>
        /// Each light tab group becomes a LightViewModel with its own enable button; the list is
        /// materialized before it is passed to the tab view model.
        /// </summary>
        private IFilterItem CreateItems(LightTabs tabs, string titleOfExpander)
        {
            List<LightViewModel> viewModels = tabs.TabGroups.Select(x => CreateLightViewModel(x, titleOfExpander)).ToList();
            return new LightTabViewModel(_filterModel, viewModels, _eventAggregator);
        }

        private IFilterItem CreateItems(Tabs tabs, string titleOfExpander)
        {
            return new TabGroupViewModel(tabs.TabGroups.Select(x => CreateTabViewModel(x, titleOfExpander)).ToList());
        }
        
        private IFilterItem CreateItems(PopUpTabs tabs, string titleOfExpander)
        {
            return new PopupTabGroupViewModel(tabs.TabGroups.Select(x => CreateTabViewModel(x, titleOfExpander)).ToList());
        }

        /// <summary>
        /// Select is deferred here, so the optional data is read from the filter model each time
        /// the curves view model enumerates the sequence.
        /// </summary>
        private IFilterItem CreateItems(Curves curves, string titleOfExpander)
        {
            IEnumerable<OptionalDataModel<List<float>>> optionalDataModels = curves.Children.Select(x => GetOptionalData(x, titleOfExpander));
            return new CurvesViewModel(_histogramManager, optionalDataModels, _composerStorage, _dispatcher);
        }

        /// <summary>
        /// The picker model comes from the field through the dispatch, and the layout item itself
        /// is not read.
        /// </summary>
        private IFilterItem CreateItems(WhiteBalance whiteBalance, PickerModel pickerModel)
        {
            return new WhiteBalanceViewModel(_filterModel, pickerModel, _composerStorage);
        }

        private IFilterItem CreateItems(PresetsComboBox whiteBalance)
        {
            return new PresetsComboboxViewModel(_filterModel);
        }

        private IFilterItem CreateItems(CameraProfile cameraProfile, string titleOfExpander)
        {
            // The expander title is passed straight to the profile loader instead of being applied
            // to an effect model.
            return new ProfileLoaderViewModel(_filterModel, _dialogCreator, _composerStorage, _pathsProvider, titleOfExpander);
        }

        private IFilterItem CreateItems()
        {
            return new FilterBlendModeViewModel(_filterModel);
        }

        /// <summary>
        /// The margin's vertical offset is the only value carried over into the view model.
        /// </summary>
        private static IFilterItem CreateItems(MarginLayoutItem marginItem)
        {
            return new MarginItemViewModel(marginItem.VerticalOffset);
        }

        private static IFilterItem CreateItems(Label labelItem)
        {
            return new FilterLabelViewModel(labelItem.Title);
        }

        private IFilterItem CreateItems(DepthMask depthMask)
        {
            return new DepthMaskViewModel(_filterModel, _composerStorage);
        }

        private IFilterItem CreateItems(FocusDistance distance)
        {
            return new FocusDistanceViewModel(_filterModel, _composerStorage);
        }

        private IFilterItem CreateItems(VisualSwitcher switcher)
        {
            return new VisualSwitcherViewModel(_filterModel, _composerStorage);
        }

        /// <summary>
        /// Reads the curve data stored under the effect's parameter name, scoped to the expander
        /// title.
        /// </summary>
        private OptionalDataModel<List<float>> GetOptionalData(Effect x, string titleOfExpander)
        {
            return _filterModel.GetOptionalData<List<float>>(x.ParameterName,titleOfExpander);
        }

        /// <summary>
        /// Tab children go back through CreateFilterItems, so tabs can contain any layout item
        /// type, including nested tabs.
        /// </summary>
        private TabViewModel CreateTabViewModel(TabGroup tabGroup, string titleOfExpander)
        {
            IEnumerable<IFilterItem> children = CreateFilterItems(tabGroup.Children, titleOfExpander);
            return new TabViewModel(tabGroup.Title, tabGroup.Color, tabGroup.IconName, children, tabGroup.SelectedByDefault);
        }
        
        /// <summary>
        /// The enable button is bound to the effect named by the tab group's Parameter and Effect.
        /// If that lookup returns null, the button receives null.
        /// </summary>
        private LightViewModel CreateLightViewModel(LightTabGroup tabGroup, string titleOfExpander)
        {
            IEnumerable<IFilterItem> children = CreateFilterItems(tabGroup.Children, titleOfExpander);
            LightButtonViewModel enableButtonVm = new LightButtonViewModel(GetEffectModel(tabGroup.Parameter, tabGroup.Effect, titleOfExpander));
            return new LightViewModel(_filterModel, enableButtonVm, children);
        }

        /// <summary>
        /// The switch's children are built recursively, and its own effect model is tagged with the
        /// same expander title.
        /// </summary>
        private IFilterItem CreateItems(ItemsEnablingSwitch itemsSwitch, string titleOfExpander)
        {
            IEnumerable<IFilterItem> children = CreateFilterItems(itemsSwitch.Children, titleOfExpander);
            return new ItemsEnablingSwitchViewModel(_filterModel, itemsSwitch.Title, GetEffectModel(itemsSwitch.ParameterName,itemsSwitch.Name,titleOfExpander), children);
        }

        /// <summary>
        /// SelectMany keeps layout order and flattens items that produce zero, one or two view
        /// models. The result is deferred until it is enumerated.
        /// </summary>
        private IEnumerable<IFilterItem> CreateFilterItems(List<LayoutItem> uiElements, string titleOfExpander) => uiElements.SelectMany(x => CreateItems(x, titleOfExpander));

        /// <summary>
        /// GetEffect may return null; the null-conditional call skips tagging in that case, and the
        /// null is returned for callers to filter or pass on.
        /// </summary>
        private EffectModel GetEffectModel(string parameterName, string effectEffectNameRaw, string titleOfExpander)
        {
            EffectModel effect = _filterModel.GetEffect(parameterName, effectEffectNameRaw);

            effect?.SetTitleOfExpander(titleOfExpander);

            return effect;
        }

        /// <summary>
        /// Maps each layout item's runtime type to its builder and wraps single results in one-item
        /// arrays so every branch yields a sequence. Types not listed produce an empty sequence and
        /// are silently dropped. DepthMask, FocusDistance and VisualSwitcher ignore the expander
        /// title.
        /// </summary>
        private IEnumerable<IFilterItem> CreateItems(LayoutItem element, string titleOfExpander) =>
            element switch
            {
                Separator _ => FilterItemsFactoryBase.Separator.ToSingleItemArray(),
                Label label => CreateItems(label).ToSingleItemArray(),
                Effect effect => CreateItems(effect, titleOfExpander).WhereNotNull(),
                Tabs tabs => CreateItems(tabs, titleOfExpander).ToSingleItemArray(),
                LightTabs tabs => CreateItems(tabs, titleOfExpander).ToSingleItemArray(),
                Curves curves => CreateItems(curves, titleOfExpander).ToSingleItemArray(),
                WhiteBalance whiteBalance => CreateItems(whiteBalance, _pickerModel).ToSingleItemArray(),
                PresetsComboBox comboBox => CreateItems(comboBox).ToSingleItemArray(),
                CameraProfile cameraProfile => CreateItems(cameraProfile, titleOfExpander).ToSingleItemArray(),
                PopUpTabs tabs => CreateItems(tabs, titleOfExpander).ToSingleItemArray(),
                LayerBlendMode _ => CreateItems().ToSingleItemArray(),
                MarginLayoutItem margin => CreateItems(margin).ToSingleItemArray(),
                
                ItemsEnablingSwitch itemsSwitch => CreateItems(itemsSwitch, titleOfExpander).ToSingleItemArray(),
                DepthMask depthMask => CreateItems(depthMask).ToSingleItemArray(),
                FocusDistance distance => CreateItems(distance).ToSingleItemArray(),
                VisualSwitcher switcher => CreateItems(switcher).ToSingleItemArray(),
                
                _ => Enumerable.Empty<BaseFilterItem>()
            };
    }
}
