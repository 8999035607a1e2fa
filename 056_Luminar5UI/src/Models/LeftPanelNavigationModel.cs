/*
 * Provides the left panel's layers view for navigation. It returns that view only in the Develop
 * mode and builds it once, on first use. ShowAddLayer makes sure the view exists before the base
 * class handles the add-layer request.
 */
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Luminar.DAM.Core.Navigation;
using Luminar5.UI.Views.LeftPanel;
using Prism.Events;

namespace Luminar5.UI.Models
{
  public class LeftPanelNavigationModel : LayersPanelNavigationModel
  {
    private IView _layersView;

    public LeftPanelNavigationModel(IEventAggregator eventAggregator )
      : base(eventAggregator)
    {
    }

    /// <summary>
    /// Building the layers view first means the base handling always has a created view, even if
    /// the panel has not been shown yet.
    /// </summary>
    public override void ShowAddLayer()
    {
      GetLayersView();
      base.ShowAddLayer();
    }

    /// <summary>
    /// Any mode other than Develop returns null.
    /// </summary>
    protected override IView GetView(NavigationToViewRightPanelEnum rightPanelMode)
    {
      IView view = null;

      if (rightPanelMode == NavigationToViewRightPanelEnum.Develop)
      {
        view = GetLayersView();
      }

      return view;
    }

    private IView GetLayersView()
    {
      return _layersView ?? (_layersView = new LeftPanelView());
    }
  }
}
