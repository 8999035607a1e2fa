/*
 * Base for panorama screens that adds cancel handling on top of BaseNavigationViewModel. It
 * receives the panorama navigation service and composer storage through its constructor. When the
 * user cancels, it cancels every pending composer, runs the base cancel, then sends a
 * panorama-cancel analytics event with the current composer's panorama id.
 */
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Special;
using Common.UI.Interfaces;
using Common.Web.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.UI.Interfaces;
using Luminar.UI.Models;
using Luminar5.UI.ViewModels.RightPanel.Masking;
using Luminar5.UI.ViewModels.RightPanel.Overlays;

namespace Luminar5.UI.Models
{
  public abstract class PanoramaNavigationViewModel : BaseNavigationViewModel
  {
    private readonly IPanoramaComposerStorage _composerStorage;

    protected PanoramaNavigationViewModel(IPanoramaNavigationService navigationService, IPanoramaComposerStorage composerStorage)
      : base(navigationService)
    {
      _composerStorage = composerStorage;
    }

    /// <summary>
    /// CancelAll runs before the base cancel, so the pending panorama composers are stopped before
    /// navigation leaves the screen.
    /// </summary>
    protected override void OnCancel()
    {
      _composerStorage.CancelAll();

      base.OnCancel();

      // The analytics event is sent last and reads the composer after cancellation. If no composer
      // is current, null is sent as the panorama id.
      Analytics.Send(AnalyticsEventsEnum.PanoramaCancel, _composerStorage?.CurrentImageComposer?.PanoramaGuid);
    }
  }
}
