/*
 * Supplies the right-panel views for this app's navigation. For a panel mode it returns a Develop
 * view or a Presets view, each built on its first request and reused after that. The constructor
 * only hands its dependencies to the base class.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Navigation;
using Luminar5.UI.Helpers;
using Luminar5.UI.Views.RightPanel;
using Luminar5.UI.Views.RightPanel.Templates;

namespace Luminar5.UI.Models
{
  public class L5RightPanelNavigationModel : BaseRightPanelNavigationModel
  {
    private IView _developView;
    private IView _presetsView;

    public L5RightPanelNavigationModel(ILockedToolsHelper lockedToolsHelper,
      IDispatcher dispatcher,
      MainContainer mainContainer,
      ILicenseChecker licenseChecker)
      : base(lockedToolsHelper,
        dispatcher,
        mainContainer,
        licenseChecker)
    {
    }

    /// <summary>
    /// Only the Develop and Presets modes produce a view. Any other mode falls through the switch
    /// and returns null, so callers must handle a missing view.
    /// </summary>
    protected override IView GetView(NavigationToViewRightPanelEnum rightPanelMode)
    {
      IView view = null;

      switch (rightPanelMode)
      {
        case NavigationToViewRightPanelEnum.Develop:
          view = GetDevelopView();
          break;

        case NavigationToViewRightPanelEnum.Presets:
          view = GetPresetsView();
          break;
      }

      return view;
    }

    private IView GetDevelopView()
    {
      // The view is built on the first call and then the same instance is returned, so whatever
      // the view holds persists while the user switches between modes.
      return _developView ?? (_developView = new DevelopView());
    }

    private IView GetPresetsView()
    {
      return _presetsView ?? (_presetsView = new TemplatesView());
    }
  }
}
