/*
 * Top-level view model for the generative erase tool. It hands its services to
 * GenerativeBaseBrushViewModel and builds its own GenErasePanelViewModel. The panel gets the same
 * erase model and brush view model as the base, so both act on one mask and one brush. After an
 * erase, the tutorial hint is notified and the apply analytics event is sent.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Infrastructure;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Helpers;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Interfaces.Filters;
using Common.Settings.Freemium;
using Common.Web.Interfaces;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Extensions.Generative;
using Luminar.DAM.Core.Interfaces;
using Luminar5.UI.Models.Modes.GenErase;
using Prism.Events;
using System.Net.Http;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Generative
{
    public class GenerativeEraseViewModel : GenerativeBaseBrushViewModel
    {
        private readonly IHintExecutor _hintExecutor;
        private readonly GenErasePanelViewModel _generativePanelViewModel;

        /// <summary>
        /// Tells the base which freemium feature this tool counts as.
        /// </summary>
        protected override FreemiumFeatures FreemiumType =>
            FreemiumFeatures.GenerativeErase;

        /// <summary>
        /// Built once in the constructor and returned with the specific panel type.
        /// </summary>
        public override GenErasePanelViewModel GenerativePanelViewModel => _generativePanelViewModel;

        public GenerativeEraseViewModel(
            IGenerativeProcessorCreator processorStorage,
            Common.Infrastructure.ImageProcessing.IImageComposerStorage imageComposerStorage,
            MainContainer mainContainer,
            GenerativeEraseModel generativeEraseModel,
            IEventAggregator eventAggregator,
            IGenerativeRenderManager renderManager,
            Common.Web.Licensing.IGenerativeApi generativeApi,
            IPreviewManager previewManager,
            GenEraseModel eraseModel,
            IGenerativeBrushViewModel generativeBrushViewModel,
            IDescriptionInfoProvider descriptionInfoProvider,
            IAnalyticsHelper analyticsHelper,
            IDispatcher dispatcher,
            IOnlineUrls onlineUrls,
            IHintExecutor hintExecutor,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            IHttpClientFactory httpClientFactory)
            : base(
                  processorStorage,
                  imageComposerStorage,
                  mainContainer,
                  generativeEraseModel,
                  eventAggregator,
                  renderManager,
                  generativeApi,
                  previewManager,
                  eraseModel,
                  generativeBrushViewModel,
                  freemiumFeatureHelper,
                  httpClientFactory)
        {
            _hintExecutor = hintExecutor;

            // The panel receives the same eraseModel and generativeBrushViewModel instances as the
            // base, so strokes drawn through the panel feed the mask that the base erases.
            _generativePanelViewModel = new GenErasePanelViewModel(
                processorStorage,
                mainContainer,
                eventAggregator,
                renderManager,
                eraseModel,
                generativeBrushViewModel,
                descriptionInfoProvider,
                analyticsHelper,
                dispatcher,
                onlineUrls,
                freemiumFeatureHelper);
        }

        /// <summary>
        /// The base erase runs first; the hint and the analytics event are recorded only after it
        /// returns.
        /// </summary>
        protected override void EraseCommandExecute()
        {
            base.EraseCommandExecute();
            _hintExecutor.UserApplyGenErase();
            SendAnalytics(AnalyticsEventsEnum.GenRemoveClickedApply);
        }
    }
}
