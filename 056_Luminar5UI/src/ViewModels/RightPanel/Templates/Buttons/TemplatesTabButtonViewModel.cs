/*
 * Button for the presets tab: it shows the translated "Presets" label, sends an analytics event on
 * click and mirrors its checked state into the tab's IsSelected.
 */
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Luminar.Filters.Tabs.Buttons;
using Luminar5.Core.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Common.Web.Helpers;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Buttons;

class TemplatesTabButtonViewModel(TemplatesTabViewModel tabViewModel) : TabButtonViewModel<TemplatesTabViewModel>(tabViewModel)
{
    #region Properties
    
    public override string TabButtonName => "Presets".Translate();
    
    #endregion
    
    public override void Click()
    {
	    Analytics.Send(AnalyticsEventsEnum.Presets_Button_Clicked);
    }
    
    /// <summary>
    /// Checking or unchecking the button selects or deselects the linked tab view model.
    /// </summary>
    protected override void SetTabIsChecked(bool value)
    {
        TabViewModel.IsSelected = value;
    }
}
