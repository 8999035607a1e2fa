/*
 * Presents the legacy user templates as one collection in the templates panel. It overrides the
 * base collection view model's hooks for the template list, the creation of each child view model
 * and the tab's visibility, and takes all three from the templates provider and the collection
 * template factory.
 */
using System.Collections.Generic;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Luminar5.Core.Templates;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Models.UserTemplates;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.CollectionItems;
using Common.Infrastructure.Enums;
using Common.Settings;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections
{
    public class LegacyCollectionViewModel : BaseUserCollectionViewModel
    {
        private readonly ITemplatesProvider _templatesProvider;
        private readonly IUserCollectionTemplateFactory _userCollectionTemplateFactory;

        public LegacyCollectionViewModel(UserTemplateCollectionModel model, ITemplatesProvider templatesProvider,
            ITemplateNotifier templateNotifier, IDispatcher dispatcher,
            IUserCollectionTemplateFactory userCollectionTemplateFactory, ITemplatesTabNavigator tabNavigator,
            ITemplateImageCreator templateImageCreator, IRenderManager renderManager, ICommonSettings settings)
            : base(templateNotifier, dispatcher, tabNavigator, model, templateImageCreator, renderManager, settings)
        {
            _templatesProvider = templatesProvider;
            _userCollectionTemplateFactory = userCollectionTemplateFactory;
        }

        public override PresetCollectionType CollectionType => PresetCollectionType.Legacy;

        protected override bool GetIsTemplatesTabVisible()
        {
            // The tab is shown only while the provider reports at least one legacy template; with
            // none, the tab stays hidden.
            return _templatesProvider.GetIsAnyLegacyTemplates();
        }

        protected override BaseCollectionTemplateViewModel CreateChild(INewTemplateModel templateModel)
        {
            // Each template model is turned into a view model by the injected factory rather than
            // being constructed here.
            return _userCollectionTemplateFactory.CreateViewModel(templateModel);
        }

        protected override IEnumerable<INewTemplateModel> GetTemplates()
        {
            // The provider's sequence is returned as is, so any ordering or filtering comes from
            // the provider.
            return _templatesProvider.GetLegacyTemplates();
        }
    }
}
