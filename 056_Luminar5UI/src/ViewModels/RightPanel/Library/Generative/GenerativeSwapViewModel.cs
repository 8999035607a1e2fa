/*
 * Swap variant of the generative brush tool: it plugs the Swap freemium feature and a
 * GenSwapPanelViewModel into the base brush view model and makes the panel's prompt part of each
 * erase. Erasing hands the prompt text to the panel. Restoring a saved state puts its prompt back
 * into the prompt view model on the dispatcher. A previous request is regenerated only when its
 * prompt matches the current one.
 */
namespace Luminar5.UI.ViewModels.RightPanel.Library.Generative
{
    using System.Net.Http;

    using Common.Core.Interfaces.ImageView;
    using Common.ImageProcessing.Primitives;
    using Common.Infrastructure.ApplicationEnvironment;
    using Common.Infrastructure.Enums;
    using Common.Infrastructure.Interfaces;
    using Common.Infrastructure.Interfaces.Filters;
    using Common.Infrastructure.ImageProcessing;
    using Common.Infrastructure.Logics.Special;
    using Common.Web.Interfaces;
    using Common.Web.Licensing;
    using Common.Web.Licensing.Models.Requests;
    using Luminar.DAM.Core.Containers;
    using Luminar.DAM.Core.Extensions.Generative;
    using Luminar.DAM.Core.Interfaces;
    using Luminar5.UI.Models.Modes.GenErase;
    using Prism.Events;
    using Common.Core.Interfaces;
    using Common.Settings.Freemium;

    public class GenerativeSwapViewModel : GenerativeBaseBrushViewModel
    {
        private readonly GenSwapPanelViewModel _generativePanelViewModel;

        private readonly IDispatcher _dispatcher;

        /// <summary>
        /// Selects the Swap feature for freemium handling in the base class.
        /// </summary>
        protected override FreemiumFeatures FreemiumType => FreemiumFeatures.Swap;

        public override GenSwapPanelViewModel GenerativePanelViewModel => _generativePanelViewModel;

        public GenerativeSwapViewModel(IGenerativeProcessorCreator processorStorage,
                                       IImageComposerStorage imageComposerStorage,
                                       MainContainer mainContainer,
                                       GenerativeSwapModel generativeSwapModel,
                                       IEventAggregator eventAggregator,
                                       IGenerativeRenderManager renderManager,
                                       IDispatcher dispatcher,
                                       IGenerativeApi generativeApi,
                                       IPreviewManager previewManager,
                                       GenEraseModel eraseModel,
                                       IOnlineUrls onlineUrls,
                                       IGenerativeBrushViewModel generativeBrushViewModel,
                                       IDescriptionInfoProvider descriptionInfoProvider,
                                       IAnalyticsHelper analyticsHelper,
                                       IFreemiumFeatureHelper freemiumFeatureHelper,
                                       IHttpClientFactory httpClientFactory)
            : base(processorStorage, imageComposerStorage, mainContainer, generativeSwapModel, eventAggregator, renderManager,
                   generativeApi, previewManager, eraseModel, generativeBrushViewModel, freemiumFeatureHelper, httpClientFactory)
        {
            _dispatcher = dispatcher;
            // The panel is built once from the same services passed to this view model and is
            // returned by the GenerativePanelViewModel override.
            _generativePanelViewModel = new GenSwapPanelViewModel(processorStorage, mainContainer,
                                                                              eventAggregator, renderManager, eraseModel, generativeBrushViewModel,
                                                                              descriptionInfoProvider, analyticsHelper, dispatcher, onlineUrls, freemiumFeatureHelper);
        }

        /// <summary>
        /// Runs the base erase first, then reports Remove analytics.
        /// </summary>
        protected override void EraseCommandExecute()
        {
            base.EraseCommandExecute();
            SendAnalytics(AnalyticsEventsEnum.Remove);
        }

        protected override void ExecuteErase()
        {
            // A null prompt is sent as an empty string.
            var promptText = GenerativePanelViewModel.PromptViewModel.PromptText ?? string.Empty;
            GenerativePanelViewModel.ExecuteErase(promptText);
        }

        protected override void OnStateRestored(OutState state)
        {
            base.OnStateRestored(state);

            // Written on the dispatcher so the setter's change notifications and brush update
            // happen on that thread.
            _dispatcher.Invoke(() => GenerativePanelViewModel.PromptViewModel.PromptText = state.Prompt);
        }

        protected override bool ShouldRegenerateLastRequest()
        {
            // True only when a last request exists, has a prompt, and that prompt equals the
            // current prompt text exactly: e.g. last "sky" and current "sky" gives true, current
            // "sea" gives false, and a null anywhere along the chain makes the comparison false.
            return _lastRequestInput?.Prompt?.Equals(GenerativePanelViewModel?.PromptViewModel.PromptText) == true;
        }
    }
}
