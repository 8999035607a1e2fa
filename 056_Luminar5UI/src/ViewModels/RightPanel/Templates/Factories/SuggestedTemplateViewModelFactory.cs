/*
 * Builds suggested-template view models for single template models by passing a fixed set of
 * injected services into each one. The factory keeps no state per call, so one instance can
 * produce any number of view models, and all of them share the same service instances. Callers see
 * it only as ITemplateViewModelFactory, so a collection tab can use it in place of the plain
 * template factory.
 */
using Common.Core.Images.Base;
using Common.ImageProcessing.Base;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Interfaces;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.Helpers;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Factories
{
    /// <summary>
    /// Compared with TemplateViewModelFactory, this factory also holds an IHintExecutor, which it
    /// hands to every SuggestedTemplateViewModel it creates.
    /// </summary>
    public class SuggestedTemplateViewModelFactory : ITemplateViewModelFactory
    {
        private readonly IDispatcher _dispatcher;
        private readonly ITemplateDialog _templateDialog;
        private readonly ITemplatesCreator _templatesCreator;
        private readonly ITemplateAnalyticsHelper _templateAnalyticsHelper;
        private readonly IHintExecutor _hintExecutor;
        private readonly IImageComposerStorage _composerStorage;
        private readonly IPresetsHandler _presetHandler;
        private readonly ILicenseChecker _licenseChecker;
        private readonly IFreemiumFeatureHelper _freemiumFeatureHelper;
        private readonly IPreviewImageFactory _previewImageFactory;
        private readonly IPreviewManager _previewManager;

        public SuggestedTemplateViewModelFactory(ITemplatesCreator templatesCreator, ITemplateDialog templateDialog,
            IDispatcher dispatcher, ITemplateAnalyticsHelper templateAnalyticsHelper, IHintExecutor hintExecutor,
            IImageComposerStorage composerStorage, IPresetsHandler presetHandler, ILicenseChecker licenseChecker,
            IFreemiumFeatureHelper freemiumFeatureHelper, IPreviewImageFactory previewImageFactory, IPreviewManager previewManager)
        {
            _templatesCreator = templatesCreator;
            _templateDialog = templateDialog;
            _dispatcher = dispatcher;
            _templateAnalyticsHelper = templateAnalyticsHelper;
            _hintExecutor = hintExecutor;
            _composerStorage = composerStorage;
            _presetHandler = presetHandler;
            _licenseChecker = licenseChecker;
            _freemiumFeatureHelper = freemiumFeatureHelper;
            _previewImageFactory = previewImageFactory;
            _previewManager = previewManager;
        }

        /// <summary>
        /// Returns a new SuggestedTemplateViewModel on every call, with no caching, so two calls
        /// with the same model give two distinct view models. The arguments follow that
        /// constructor's order, where the dispatcher comes first, and not the order of this
        /// factory's constructor; keep them aligned if either signature changes.
        /// </summary>
        public TemplateViewModel CreateTemplateViewModel(INewTemplateModel model)
        {
            return new SuggestedTemplateViewModel(model, _dispatcher, _templateDialog, _templatesCreator,
                _templateAnalyticsHelper, _hintExecutor, _composerStorage, _presetHandler, 
                _licenseChecker, _freemiumFeatureHelper, _previewImageFactory, _previewManager);
        }
    }
}
