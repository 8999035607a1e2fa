/*
 * Builds the Pro filters tab: it adds dodge-burn and clone-stamp instrument panels, fetched once
 * from the view-model locator and wrapped in lazily created L5FilterView objects. AddInstruments
 * appends them to the end of the filter list, navigating to either module expands its panel, and
 * leaving a module, reinitialising filters or navigating away collapses them. Dodge-burn highlight
 * changes and new documents call RaiseHighlightChanged.
 */
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Luminar;
using Luminar.Core.Containers;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;
using Luminar.DAM.Infrastructure.ViewModels.Locators;
using Luminar.Filters.Interfaces;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.Base;
using Luminar.RightPanel.ViewModels.Tabs;
using Luminar5.UI.Views.RightPanel.Filters;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Common.Extensions;

namespace Luminar5.UI.ViewModels.RightPanel.Tabs
{
  public class L5ProFiltersTabViewModel : FiltersTabViewModel
  {
    private readonly IInstrument _cloneStampViewModel;
    private readonly IInstrument _dodgeBurnViewModel;

    private IFilterView _cloneStampView;
    private IFilterView _dodgeBurnView;

    public L5ProFiltersTabViewModel(LuminarContainer container,
      IEventAggregator eventAggregator,
      IFiltersDTOFactory filtersDTOFactory,
      IViewModelsLocator viewModelsLocator,
      IFiltersFactory filtersFactory,
      IEffectsFactory effectsFactory,
      ICollapser collapser,
      IFilterIconsColorProvider filterIconsColorProvider)
      : base(container,
        filtersDTOFactory,
        filtersFactory,
        effectsFactory,
        FilterGroupType.ProFilters,
        collapser,
        filterIconsColorProvider)
    {
      var validViewModelsLocator = viewModelsLocator.OrThrowIfNull(nameof(viewModelsLocator));
      _cloneStampViewModel = validViewModelsLocator.GetInstrumentViewModel(FilterType.CloneStamp);
      _dodgeBurnViewModel = validViewModelsLocator.GetInstrumentViewModel(FilterType.DodgeBurn);

      // Clone-stamp highlight changes are not subscribed; only dodge-burn raises
      // RaiseHighlightChanged directly.
      _dodgeBurnViewModel.HighlightedChanged += RaiseHighlightChanged;

      // The return value is discarded; the call only throws when the aggregator is null.
      eventAggregator.OrThrowIfNull(nameof(eventAggregator));

      eventAggregator.GetEvent<NewDocumentCreated>().Subscribe(d => RaiseHighlightChanged(), ThreadOption.UIThread);

      SubscribeToColorPickerCommands();
    }

    /// <summary>
    /// Created on first read in AddInstruments; until then the backing fields stay null.
    /// </summary>
    private IFilterView CloneStampView => _cloneStampView ?? (_cloneStampView = new L5FilterView(FilterType.CloneStamp, _cloneStampViewModel));

    private IFilterView DodgeBurnView => _dodgeBurnView ?? (_dodgeBurnView = new L5FilterView(FilterType.DodgeBurn, _dodgeBurnViewModel));

    public override void ReinitFilters(IEnumerable<IFilterDTO> filters, ILayer currentLayer = null)
    {
      // Null-conditional, so nothing is collapsed before AddInstruments has created a view; the
      // collapse tasks are not awaited.
      _cloneStampView?.Data.CollapseAsync();
      _dodgeBurnView?.Data.CollapseAsync();

      base.ReinitFilters(filters, currentLayer);
    }

    public override async Task OnNavigateToModuleAsync(Common.Infrastructure.Enums.NavigationToViewEnum currentMode)
    {
      Common.Infrastructure.Enums.NavigationToViewEnum previewsMode = NavigationManager.Instance.GetPreviousModule();
      switch (currentMode)
      {
        case Common.Infrastructure.Enums.NavigationToViewEnum.CloneStamp:
          // Reads the fields directly, so the views must already exist from AddInstruments.
          await _cloneStampView.Data.ExpandAsync().FreeContext();
          break;
        case Common.Infrastructure.Enums.NavigationToViewEnum.DodgeBurn:
          await _dodgeBurnView.Data.ExpandAsync().FreeContext();
          break;
        default:
          // Any other module collapses the instrument opened by the previous module.
          switch (previewsMode)
          {
            case Common.Infrastructure.Enums.NavigationToViewEnum.CloneStamp:
              await _cloneStampView.Data.CollapseAsync().FreeContext();
              break;
            case Common.Infrastructure.Enums.NavigationToViewEnum.DodgeBurn:
              await _dodgeBurnView.Data.CollapseAsync().FreeContext();
              break;
          }
          break;
      }
      // Runs after the switch whatever the current mode, so with DodgeBurn as the previous mode:
      // going to CloneStamp expands clone stamp then collapses dodge-burn, going to DodgeBurn
      // expands and then collapses it, and going anywhere else collapses it twice.
      if (previewsMode == Common.Infrastructure.Enums.NavigationToViewEnum.DodgeBurn)
      {
        await _dodgeBurnView.Data.CollapseAsync().FreeContext();
      }
    }

    public override void OnNavigateFrom()
    {
      _cloneStampView?.Data.CollapseAsync();
      _dodgeBurnView?.Data.CollapseAsync();

      base.OnNavigateFrom();
    }
    
    protected override void SetIsShowPickerChecked(BaseFilterViewModel vm, bool isShowPickerChecked)
    {
      // Only the first ColorPickerViewModel of a FilterViewModel is updated; other view models are
      // ignored.
      if (vm is FilterViewModel fvm)
      {
        ColorPickerViewModel colorPicker =
          fvm.Items.OfType<ColorPickerViewModel>().FirstOrDefault();

        if (colorPicker != null)
        {
          colorPicker.IsShowPickerChecked = isShowPickerChecked;
        }
      }
    }

    protected override void AddInstruments()
    {
      // Drops the first existing DodgeBurn entry so only the instrument view remains, e.g. [A,
      // DodgeBurn, B] ends as [A, B, dodge-burn view, clone-stamp view].
      IFilterView dodgeBurnView = Filters.FirstOrDefault(x => x.FilterType == FilterType.DodgeBurn);

      if (dodgeBurnView != null)
      {
        Filters.Remove(dodgeBurnView);
      }

      Filters.Add(DodgeBurnView);

      Filters.Add(CloneStampView);

      // Only clone-stamp defaults are reset here; dodge-burn keeps its current state.
      _cloneStampViewModel.SetDefaults();

      base.AddInstruments();
    }
  }
}
