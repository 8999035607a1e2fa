/*
 * Button item whose header asks for more sky objects. Its DownloadMoreTextures override does one
 * thing: it sends the GetMoreSkyObjects analytics event.
 */
using Common.Localizer.Helpers;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;

namespace Luminar4.Filters.ViewModels.Textures
{
    public class DownloadAugmentedSkyButtonViewModel : BaseDownloadMoreTexturesButtonViewModel
    {
        public override string Header => TranslatorExtension.Translate("Get More Sky Objects");

        protected override void DownloadMoreTextures()
        {
            Analytics.Send(AnalyticsEventsEnum.GetMoreSkyObjects);
        }
    }
}
