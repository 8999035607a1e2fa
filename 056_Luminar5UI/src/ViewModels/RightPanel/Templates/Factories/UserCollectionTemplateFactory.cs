/*
 * Maps a template model to the collection view model for its TemplateType. The factory keeps the
 * injected services and passes the same twelve to every view model it creates.
 * UserTemplateViewModel also gets the template reporter.
 */
using Common.ImageProcessing.Base;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Interfaces;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.Helpers;
using Luminar5.UI.ViewModels.RightPanel.Templates.ContextMenu;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.CollectionItems;
using Common.Core.Images.Base;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Factories;

public class UserCollectionTemplateFactory(IDispatcher dispatcher, IUserTemplateContextMenuFactory contextMenuFactory,
    ITemplateDialog templateDialog, ITemplatesCreator templatesCreator, ITemplateAnalyticsHelper templateAnalyticsHelper,
    IImageComposerStorage composerStorage, IPresetsHandler presetHandler, ILicenseChecker licenseChecker,
    IFreemiumFeatureHelper freemiumFeatureHelper, IPreviewImageFactory previewImageFactory, IPreviewManager previewManager,
	ITemplateReporter templateReporter) : IUserCollectionTemplateFactory
{
	private readonly IDispatcher _dispatcher = dispatcher;
	private readonly IUserTemplateContextMenuFactory _contextMenuFactory = contextMenuFactory;
	private readonly ITemplateDialog _templateDialog = templateDialog;
	private readonly ITemplatesCreator _templatesCreator = templatesCreator;
	private readonly ITemplateAnalyticsHelper _templateAnalyticsHelper = templateAnalyticsHelper;
	private readonly IImageComposerStorage _composerStorage = composerStorage;
	private readonly IPresetsHandler _presetHandler = presetHandler;
	private readonly ILicenseChecker _licenseChecker = licenseChecker;
	private readonly IFreemiumFeatureHelper _freemiumFeatureHelper = freemiumFeatureHelper;
	private readonly IPreviewImageFactory _previewImageFactory = previewImageFactory;
	private readonly IPreviewManager _previewManager = previewManager;
	/// <summary>
	/// Passed only to UserTemplateViewModel; no other branch uses it.
	/// </summary>
	private readonly ITemplateReporter _templateReporter = templateReporter;

	/// <summary>
	/// Purchased, XMembership, User and Legacy each get their own view model. Any other type falls
	/// to FavoriteTemplateViewModel. A null model gives a null TemplateType, so it also reaches the
	/// default branch and the favorite view model is built with a null model.
	/// </summary>
	public BaseCollectionTemplateViewModel CreateViewModel(INewTemplateModel templateModel) =>
        templateModel?.TemplateType switch
        {
            TemplateType.Purchased => new PurchasedTemplateViewModel(templateModel, _dispatcher, _contextMenuFactory,
                _templateDialog, _templatesCreator, _templateAnalyticsHelper, _composerStorage, _presetHandler,
                _licenseChecker, _freemiumFeatureHelper, _previewImageFactory, _previewManager),

            TemplateType.XMembership => new XMembershipTemplateViewModel(templateModel, _dispatcher, _contextMenuFactory,
                _templateDialog, _templatesCreator, _templateAnalyticsHelper, _composerStorage, _presetHandler,
                _licenseChecker, _freemiumFeatureHelper, _previewImageFactory, _previewManager),

            TemplateType.User => new UserTemplateViewModel(templateModel, _dispatcher, _contextMenuFactory,
                _templateDialog, _templatesCreator, _templateAnalyticsHelper, _composerStorage, _presetHandler,
                _licenseChecker, _freemiumFeatureHelper, _previewImageFactory, _previewManager, _templateReporter),

            TemplateType.Legacy => new LegacyTemplateViewModel(templateModel, _dispatcher, _contextMenuFactory,
                _templateDialog, _templatesCreator, _templateAnalyticsHelper, _composerStorage, _presetHandler,
                _licenseChecker, _freemiumFeatureHelper, _previewImageFactory, _previewManager),

            _ => new FavoriteTemplateViewModel(templateModel, _dispatcher, _contextMenuFactory,
                _templateDialog, _templatesCreator, _templateAnalyticsHelper, _composerStorage, _presetHandler,
                _licenseChecker, _freemiumFeatureHelper, _previewImageFactory, _previewManager)
        };
}
