/*
 * Suggested sky tile that records a ChangeSkyClick analytics event with the texture's Name, then
 * runs the base SkyTextureViewModel load.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Luminar4.Filters.Models.Textures;

namespace Luminar4.Filters.ViewModels.Textures
{
    public class SuggestedSkyTextureViewModel : SkyTextureViewModel
    {
        public SuggestedSkyTextureViewModel(
            ITexturesModel model,
            ResourceInfo resourceInfo,
            IPreviewLoader previewLoader,
            IProcessingStatusReporter processingReporter) :
            base(model, resourceInfo, previewLoader, processingReporter)
        {
        }

        protected override void LoadFile()
        {
            // Analytics is sent first, so the click is recorded even if the base load then throws.
            Analytics.Send(AnalyticsEventsEnum.ChangeSkyClick, Name);
            base.LoadFile();
        }
    }
}
