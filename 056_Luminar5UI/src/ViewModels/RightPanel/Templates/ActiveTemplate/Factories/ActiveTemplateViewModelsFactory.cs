/*
 * Builds the two active-template view models, one for the develop panel and one for the templates
 * panel, on first request and caches each for the life of the factory. Every view model gets a new
 * ActiveTemplateModel of its own, while the selected-template getter, dispatcher, navigator,
 * dialogs, validator, menu factory and analytics helper are shared instances passed to both.
 * Because the getter is shared, both view models follow the same selection, even though each keeps
 * its own model and its own subscriptions.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Luminar5.Core.Templates;
using Luminar5.Core.Templates.ActiveTemplate;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.Helpers;
using Luminar5.UI.ViewModels.RightPanel.Templates.ContextMenu;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.ActiveTemplate.Factories
{
    public class ActiveTemplateViewModelsFactory : IActiveTemplateViewModelsFactory
    {
        /// <summary>
        /// Null until GetDevelopActiveTemplate is first called; the instance is then reused.
        /// </summary>
        private DevelopActiveTemplateViewModel _developActiveTemplate;
        private readonly ISelectedTemplateGetter _selectedTemplateGetter;
        /// <summary>
        /// Null until GetTemplatesActiveTemplate is first called; the instance is then reused.
        /// </summary>
        private TemplatesActiveTemplateViewModel _templatesActiveTemplate;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDispatcher _dispatcher;
        private readonly ITemplatesCreator _templatesCreator;
        private readonly ITemplatesNavigator _templatesNavigator;
        private readonly ITemplateDialog _templateDialog;
        private readonly ITemplateCommandValidator _templateCommandValidator;
        private readonly IActiveTemplateContextMenuFactory _contextMenuFactory;
        private readonly ITemplateAnalyticsHelper _templateAnalyticsHelper;
        private readonly ITemplateImageCreator _templateImageCreator;

        public ActiveTemplateViewModelsFactory(
            ISelectedTemplateGetter selectedTemplateGetter,
            IEventAggregator eventAggregator,
            IDispatcher dispatcher,
            ITemplatesCreator templatesCreator,
            IActiveTemplateContextMenuFactory contextMenuFactory,
            ITemplatesNavigator templatesNavigator,
            ITemplateDialog templateDialog,
            ITemplateCommandValidator templateCommandValidator,
            ITemplateAnalyticsHelper templateAnalyticsHelper,
            ITemplateImageCreator templateImageCreator)
        {
            _selectedTemplateGetter = selectedTemplateGetter;
            _eventAggregator = eventAggregator;
            _dispatcher = dispatcher;
            _templatesCreator = templatesCreator;
            _templatesNavigator = templatesNavigator;
            _templateDialog = templateDialog;
            _templateCommandValidator = templateCommandValidator;
            _contextMenuFactory = contextMenuFactory;
            _templateAnalyticsHelper = templateAnalyticsHelper;
            _templateImageCreator = templateImageCreator;
        }

        /// <summary>
        /// Returns the same instance on every later call, so OnNavigateTo and OnNavigateFrom pairs
        /// always act on one object. Its constructor takes the navigator before the menu factory,
        /// unlike the templates variant, and the arguments follow that order.
        /// </summary>
        public IActiveTemplateViewModel GetDevelopActiveTemplate() =>
            _developActiveTemplate ?? (_developActiveTemplate = new DevelopActiveTemplateViewModel(
                                           CreateModel(),
                                           _selectedTemplateGetter,
                                           _dispatcher, 
                                           _templatesNavigator,
                                           _contextMenuFactory, 
                                           _templateDialog,
                                           _templateCommandValidator,
                                           _templateAnalyticsHelper));

        /// <summary>
        /// Cached like the develop variant; here the menu factory comes before the navigator,
        /// matching this constructor.
        /// </summary>
        public IActiveTemplateViewModel GetTemplatesActiveTemplate() =>
            _templatesActiveTemplate ?? (_templatesActiveTemplate = new TemplatesActiveTemplateViewModel(
                                             CreateModel(),
                                             _selectedTemplateGetter,
                                             _dispatcher,
                                             _contextMenuFactory,
                                             _templatesNavigator, 
                                             _templateDialog,
                                             _templateCommandValidator,
                                             _templateAnalyticsHelper));

        /// <summary>
        /// Called once per view model, so the two panels never share an ActiveTemplateModel, only
        /// the dependencies passed into it.
        /// </summary>
        private ActiveTemplateModel CreateModel() => 
            new ActiveTemplateModel(
                _eventAggregator,
                _selectedTemplateGetter,
                _templatesCreator,
                _templateImageCreator);
    }
}
