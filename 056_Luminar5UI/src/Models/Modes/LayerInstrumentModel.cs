/*
 * Instrument model for layer work that keeps mask and refinement state in its layer brush settings
 * and hands mask commands to the mask manager. The fill, invert, clear and show/hide actions first
 * ask the navigation manager to open the Modify view, then call the matching mask-manager
 * operation. StartCollapse tears the state down in order: hide the mask, drop any refinement mode,
 * then clean the current edit. Analytics go out under the Layer category.
 */
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.Models.Instruments.Settings;
using Common.Core.Models.Layers.Smart;
using Common.Core.Models.Layers.Smart.AI;
using Common.Core.Models.Masks;
using Common.Core.Models.Shortcuts;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.EventAggregatorMessages.Catalog;
using Common.Infrastructure.EventAggregatorMessages.Infrastructure;
using Common.Infrastructure.EventAggregatorMessages.Mask;
using Common.Infrastructure.EventAggregatorMessages.Panels;
using Common.Infrastructure.EventAggregatorMessages.View;
using Common.Infrastructure.Events;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Luminar.Core.Containers.AllCatalog;
using Luminar.Core.Interfaces;
using Prism.Events;
using Unity;

namespace Luminar5.UI.Models.Modes;

public class LayerInstrumentModel : Common.Core.Models.Instruments.BaseInstrumentModel
{
    private readonly INavigationManager _navigationManager;
    private readonly IMaskManager _maskManager;

    /// <summary>
    /// Returns true unconditionally, with no comparison of current and default values.
    /// </summary>
    public override bool IsFilterChanged()
    {
        return true;
    }

    public override string EditId
    {
        get { return string.Empty; }
    }

    /// <summary>
    /// Starts as a LayerBrushSettings instance; HideMask, ShowHideMask and StartCollapse all act on
    /// this object, so replacing it through the setter changes their target.
    /// </summary>
    protected override InstrumentBrushSettings Settings { get; set; } = new LayerBrushSettings();

    [InjectionConstructor]
    public LayerInstrumentModel(IMaskManager maskManager, INavigationManager navigationManager, IFiltersAvailabilityProvider filtersAvailabilityProvider, IEventAggregator eventAggregator,
        IDescriptionInfoProvider descriptionInfoProvider)
        : base(FilterType.Layers, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider)
    {
        _navigationManager = navigationManager;
        _maskManager = maskManager;
    }

    public void StartCollapse(Luminar.Filters.Edits.IEditsManager editsManager)
    {
        HideMask();
        // The refinement mode is reset only when one is active, so SetRefinementMode is not called
        // when it is already None.
        if (Settings.RefinementMode != RefinementMode.None)
        {
            Settings.SetRefinementMode(RefinementMode.None);
        }

        // When editsManager is null the edit cleanup is skipped, but the mask has already been
        // hidden.
        editsManager?.CleanCurrentEdit(true);
    }

    public void HideMask()
    {
        Settings.IsMaskVisible = false;
    }

    public void FillLayerMask()
    {
        _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.Modify);
        _maskManager?.FillMask();
    }

    public void InvertLayerMask()
    {
        _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.Modify);
        _maskManager?.InvertMask();
    }

    public void ClearLayerMask()
    {
        _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.Modify);
        _maskManager?.ClearMask();
    }

    public void CopyLayerMask()
    {
    }

    public void PasteLayerMask()
    {
    }

    public override void NavigateToMask()
    {
    }

    public override void NavigateToAdjustments(int previousFilterTabIndex, int filterTabIndex)
    {
    }

    public void ShowHideMask(bool isShow)
    {
        _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.Modify);
        Settings.IsMaskVisible = isShow;
        // The settings flag and the mask manager receive the same value, so the two stay in step.
        _maskManager.SetShowMask(isShow);
    }

    public override void SendAnalyticsEvent(AnalyticsEventsEnum analyticsEvent, object additionalData = null)
    {
        Analytics.Send(analyticsEvent, Common.Enums.Analytics.AnalyticsEventCategory.Layer, additionalData);
    }
}
