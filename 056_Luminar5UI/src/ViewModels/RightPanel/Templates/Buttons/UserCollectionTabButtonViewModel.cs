/*
 * Tab button for the My Collection templates tab, with a translated label. Clicking only reports
 * an analytics event; checking the button selects or deselects the wrapped tab through its
 * IsSelected flag.
 */
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.Web.Helpers;
using Luminar.Filters.Tabs.Buttons;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Buttons
{
  public class UserCollectionTabButtonViewModel : TabButtonViewModel<UserCollectionTabViewModel>
  {
    public override string TabButtonName => "My Collection".Translate();

    public UserCollectionTabButtonViewModel(UserCollectionTabViewModel tabViewModel)
      : base(tabViewModel)
    {
    }

    public override void Click()
    {
      Analytics.Send(AnalyticsEventsEnum.MyCollection, null, string.Empty);
    }

    protected override void SetTabIsChecked(bool value)
    {
      TabViewModel.IsSelected = value;
    }
  }
}
