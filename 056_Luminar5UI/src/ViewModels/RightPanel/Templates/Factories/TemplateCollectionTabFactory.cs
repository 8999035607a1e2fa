/*
 * Produces the detail tab shown when a template collection is opened, in two flavours that differ
 * only in which per-template factory fills the tab. The constructor builds both per-template
 * factories once from the injected services, so every detail tab it returns shares those two
 * factory instances. Callers pick a flavour by calling the plain or the suggested method, and the
 * resulting TemplateCollectionDetailsViewModel creates its template view models through the chosen
 * factory.
 */
using Common.Core.Images.Base;
using Common.Core.Interfaces;
using Common.ImageProcessing.Base;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Web.Interfaces;
using Prism.Events;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Interfaces;
using Luminar5.Core.Templates;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.Helpers;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.CollectionItems;
using Common.Web.Licensing;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Factories
{
    public class TemplateCollectionTabFactory : ITemplateCollectionTabFactory
    {
        private readonly ITemplateViewModelFactory _templateFactory;
        private readonly ITemplatesTabNavigator _tabNavigator;
        private readonly IDispatcher _dispatcher;
        /// <summary>
        /// Has the same interface type as _templateFactory but holds a
        /// SuggestedTemplateViewModelFactory; this is the only thing that separates the two kinds
        /// of tab.
        /// </summary>
        private readonly ITemplateViewModelFactory _suggestedTemplateFactory;
        private readonly ITemplateImageCreator _templateImageCreator;
        private readonly IRenderManager _renderManager;
        private readonly IFreemiumFeatureHelper _freemiumFeatureHelper;
        private readonly IEventAggregator _eventAggregator;
        private readonly ITemplateNotifier _templateNotifier;

        /// <summary>
        /// Several of these services are never stored here and are only forwarded to the two inner
        /// factories. hintExecutor reaches only the suggested factory, because the plain factory
        /// takes no hint executor.
        /// </summary>
        public TemplateCollectionTabFactory(ITemplatesCreator templatesCreator, IDispatcher dispatcher,
            ITemplateDialog templateDialog, ITemplateAnalyticsHelper templateAnalyticsHelper, 
            IHintExecutor hintExecutor, IImageComposerStorage composerStorage, 
            IPresetsHandler presetHandler, ITemplateImageCreator templateImageCreator, 
            IRenderManager renderManager, ILicenseChecker licenseChecker, IFreemiumFeatureHelper freemiumFeatureHelper,
            IEventAggregator eventAggregator, ITemplateNotifier templateNotifier,
            IPreviewImageFactory previewImageFactory, IPreviewManager previewManager, ITemplatesTabNavigator tabNavigator)
        {
            _tabNavigator = tabNavigator;
            _dispatcher = dispatcher;
            _templateImageCreator = templateImageCreator;
            _renderManager = renderManager;
            _freemiumFeatureHelper = freemiumFeatureHelper;
            _eventAggregator = eventAggregator;
            _templateNotifier = templateNotifier;
            // The inner factories are created with new rather than injected, so they always
            // receive the same service instances as this factory.
            _templateFactory = new TemplateViewModelFactory(templatesCreator, templateDialog, dispatcher, 
                templateAnalyticsHelper, composerStorage, presetHandler, licenseChecker, _freemiumFeatureHelper, previewImageFactory, previewManager);
            _suggestedTemplateFactory = new SuggestedTemplateViewModelFactory(templatesCreator, templateDialog,
                dispatcher, templateAnalyticsHelper, hintExecutor, composerStorage, 
                presetHandler, licenseChecker, _freemiumFeatureHelper, previewImageFactory, previewManager);
        }

        /// <summary>
        /// Creates a new detail tab on each call, and its templates are built as plain
        /// TemplateViewModel instances.
        /// </summary>
        public ITemplatesTabViewModel GetTemplateCollectionDetails(INewTemplateCollectionModel model)
        {
            return new TemplateCollectionDetailsViewModel(model, _dispatcher, _templateFactory,
                _templateImageCreator, _renderManager, _eventAggregator, _templateNotifier,_tabNavigator);
        }

        /// <summary>
        /// Identical to GetTemplateCollectionDetails except that the tab's templates are built as
        /// SuggestedTemplateViewModel instances.
        /// </summary>
        public ITemplatesTabViewModel GetSuggestedTemplateCollectionDetails(INewTemplateCollectionModel model)
        {
            return new TemplateCollectionDetailsViewModel(model, _dispatcher, _suggestedTemplateFactory,
                _templateImageCreator, _renderManager, _eventAggregator, _templateNotifier,_tabNavigator);
        }
    }
}
