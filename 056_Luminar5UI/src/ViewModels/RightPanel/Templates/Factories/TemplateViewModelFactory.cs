/*
 * Builds the plain view model for a single template, holding the shared services and passing them
 * to each TemplateViewModel it creates. It keeps no state per call and returns a new instance
 * every time. TemplateCollectionTabFactory creates one of these to fill ordinary collection detail
 * tabs, alongside the suggested-template variant.
 */
using Common.Core.Images.Base;
using Common.ImageProcessing.Base;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Interfaces;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.Helpers;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Factories
{
    /// <summary>
    /// Takes no hint executor, which is the one dependency that the suggested-template factory
    /// adds.
    /// </summary>
    public class TemplateViewModelFactory : ITemplateViewModelFactory
    {
        private readonly IDispatcher _dispatcher;
        private readonly ITemplateDialog _templateDialog;
        private readonly ITemplatesCreator _templatesCreator;
        private readonly ITemplateAnalyticsHelper _templateAnalyticsHelper;
        private readonly IImageComposerStorage _composerStorage;
        private readonly IPresetsHandler _presetHandler;
        private readonly ILicenseChecker _licenseChecker;
        private readonly IFreemiumFeatureHelper _freemiumFeatureHelper;
        private readonly IPreviewImageFactory _previewImageFactory;
        private readonly IPreviewManager _previewManager;

        public TemplateViewModelFactory(ITemplatesCreator templatesCreator, ITemplateDialog templateDialog,
            IDispatcher dispatcher, ITemplateAnalyticsHelper templateAnalyticsHelper, IImageComposerStorage composerStorage,
            IPresetsHandler presetHandler, ILicenseChecker licenseChecker,
            IFreemiumFeatureHelper freemiumFeatureHelper, IPreviewImageFactory previewImageFactory,
            IPreviewManager previewManager)
        {
            _templatesCreator = templatesCreator;
            _templateDialog = templateDialog;
            _dispatcher = dispatcher;
            _templateAnalyticsHelper = templateAnalyticsHelper;
            _composerStorage = composerStorage;
            _presetHandler = presetHandler;
            _licenseChecker = licenseChecker;
            _freemiumFeatureHelper = freemiumFeatureHelper;
            _previewImageFactory = previewImageFactory;
            _previewManager = previewManager;
        }

        /// <summary>
        /// Returns a new TemplateViewModel on every call, even for the same model. The arguments
        /// follow the TemplateViewModel constructor, where the dispatcher comes before the dialog,
        /// and not the order of this factory's constructor.
        /// </summary>
        public TemplateViewModel CreateTemplateViewModel(INewTemplateModel model)
        {
            return new TemplateViewModel(model, _dispatcher, _templateDialog, _templatesCreator,
                _templateAnalyticsHelper, _composerStorage, _presetHandler, _licenseChecker, _freemiumFeatureHelper, _previewImageFactory, _previewManager);
        }
    }
}
