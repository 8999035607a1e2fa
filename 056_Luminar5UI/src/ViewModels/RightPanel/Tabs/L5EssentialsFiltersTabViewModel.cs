/*
 * Builds the Essentials filter tab: on top of the base filter list it adds Crop and Erase
 * instrument panels, fetched once from the view-model locator and wrapped in lazily created
 * L5FilterView objects. AddInstruments places them in the list, navigating to the Crop or Erase
 * module expands the matching panel, and leaving either module, reinitialising filters or
 * navigating away collapses them. Erase highlight changes, new documents and crop execution all
 * call RaiseHighlightChanged, the last two on the UI thread.
 */
using Common.Core;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Common.Infrastructure;
using Common.Infrastructure.Effects.GroupEffects.Models.Base;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.CropEvents;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Plugin;
using Common.UI.Controls.UIElements;
using Common.Web.Helpers;
using Luminar;
using Luminar.Core.Containers;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;
using Luminar.DAM.Infrastructure.ViewModels.Locators;
using Luminar.Filters.Interfaces;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.Base;
using Luminar.RightPanel.ViewModels.Tabs;
using Luminar5.Core.ApplicationModes.Interfaces;
using Luminar5.UI.Views.RightPanel.Filters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Common.Infrastructure.Common.Extensions;
using Luminar5.Core;
using Luminar5.UI.L5ApplicationState;
using Prism.Events;
using Luminar5.UI.Models.RightPanel.Instruments;

namespace Luminar5.UI.ViewModels.RightPanel.Tabs
{
  public class L5EssentialsFiltersTabViewModel : FiltersTabViewModel
  {
    /// <summary>
    /// Instrument view models from the locator; they live as long as the tab and are the data
    /// behind CropView and EraseView.
    /// </summary>
    private readonly IInstrument _cropViewModel;
    private readonly IInstrument _eraseViewModel;

    /// <summary>
    /// Null until the matching property is first read, which AddInstruments does.
    /// </summary>
    private IFilterView _cropView;
    private IFilterView _eraseView;

    public L5EssentialsFiltersTabViewModel(LuminarContainer container,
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
        FilterGroupType.Essentials,
        collapser,
        filterIconsColorProvider)
    {
      var validViewModelsLocator = viewModelsLocator.OrThrowIfNull(nameof(viewModelsLocator));

      _cropViewModel = validViewModelsLocator.GetInstrumentViewModel(FilterType.Crop);
      _eraseViewModel = validViewModelsLocator.GetInstrumentViewModel(FilterType.Erase);

      // Only Erase forwards its own highlight changes; the Crop highlight is refreshed through
      // CropExecuteEvent below.
      _eraseViewModel.HighlightedChanged += RaiseHighlightChanged;

      eventAggregator = eventAggregator.OrThrowIfNull(nameof(eventAggregator));
      // The new document itself is ignored; only the highlight refresh matters.
      eventAggregator.GetEvent<NewDocumentCreated>().Subscribe(d => RaiseHighlightChanged(), ThreadOption.UIThread);
      eventAggregator.GetEvent<CropExecuteEvent>().Subscribe(RaiseHighlightChanged, ThreadOption.UIThread);

      SubscribeToColorPickerCommands();
    }

    private IFilterView CropView => _cropView ?? (_cropView = new L5FilterView(FilterType.Crop, _cropViewModel));
    private IFilterView EraseView => _eraseView ?? (_eraseView = new L5FilterView(FilterType.Erase, _eraseViewModel));

    public override void ReinitFilters(IEnumerable<IFilterDTO> filters, ILayer currentLayer = null)
    {
      // Collapse requests are started but not awaited, so the base rebuild can run before the
      // instruments finish collapsing.
      CollapseFilters();

      base.ReinitFilters(filters, currentLayer);
    }

    public void ExpandFirstFilter()
    {
      // Expands whatever sits first in FilterViewModels without awaiting; errors are only logged,
      // and an empty list does nothing.
      BaseFilterViewModel firstFilter = FilterViewModels.FirstOrDefault();
      firstFilter?.ExpandAsync().DontAwaitLogError();
    }

    public override async Task OnNavigateToModuleAsync(Common.Infrastructure.Enums.NavigationToViewEnum currentMode)
    {
      var previousMode = NavigationManager.Instance.GetPreviousModule();
      switch (currentMode)
      {
        case Common.Infrastructure.Enums.NavigationToViewEnum.Crop:
          // Reads the backing field, not CropView, so it relies on AddInstruments having created
          // the crop view earlier.
          await _cropView.Data.ExpandAsync().FreeContext();
          break;
        case Common.Infrastructure.Enums.NavigationToViewEnum.Erase:
          await _eraseView.Data.ExpandAsync().FreeContext();
          break;
        default:
          // Any other module collapses whichever instrument the previous module opened, so moving
          // from Erase to another mode collapses the erase panel; other previous modes need
          // nothing.
          switch (previousMode)
          {
            case Common.Infrastructure.Enums.NavigationToViewEnum.Crop:
              await _cropView.Data.CollapseAsync().FreeContext();
              break;
            case Common.Infrastructure.Enums.NavigationToViewEnum.Erase:
              await _eraseView.Data.CollapseAsync().FreeContext();
              break;
          }

          break;
      }
    }

    public override void OnNavigateFrom()
    {
      CollapseFilters();

      base.OnNavigateFrom();
    }

    protected override bool IsDevelopViewModel(object dataContext)
    {
      // True only when the tab is selected and the context is a filter view model whose model is a
      // RadialGradient.
      var result = IsSelected && dataContext is BaseFilterViewModel bfvm
                   && bfvm.GetModel().FilterType == FilterType.RadialGradient;

      return result;
    }

    protected override void SetIsShowPickerChecked(BaseFilterViewModel vm, bool isShowPickerChecked)
    {
      // Only FilterViewModel items are searched, and only their first ColorPickerViewModel is
      // updated; anything else is left alone.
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
      // Order of inserts matters: Erase goes to index 1, then Crop is inserted at index 1 too, so
      // [A, B] becomes [A, Crop, Erase, B], or [A, Erase, B] when IsPhotoshopPlugin is true.
      // Filters must already hold at least one entry for Insert(1, ...) to succeed.
      Filters.Insert(1, EraseView);

      if (!PluginHelper.Instance.IsPhotoshopPlugin())
      {
        Filters.Insert(1, CropView);
        
        _cropViewModel.SetDefaults();
      }

      // Erase defaults are reset on every path, Crop only when it was added.
      _eraseViewModel.SetDefaults();

      base.AddInstruments();
    }

    /// <summary>
    /// Instruments that are not ICollapsible are skipped; both collapses are fired without being
    /// awaited.
    /// </summary>
    private void CollapseFilters()
    {
      (_eraseViewModel as ICollapsible)?.CollapseAsync();
      (_cropViewModel as ICollapsible)?.CollapseAsync();
    }
  }
}
