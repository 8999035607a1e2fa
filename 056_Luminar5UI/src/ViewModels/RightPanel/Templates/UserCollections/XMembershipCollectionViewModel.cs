/*
 * A tab that lists template collections from the provider, wrapping each one in an
 * XMembershipTemplateCollectionViewModel built from dependencies stored here. Children is filled
 * during construction and topped up on every navigation with collections not yet shown. While the
 * tab is navigated to, it listens on the template notifier for newly loaded collections and for
 * deleted collections. Deleting a template removes it from the collection that holds it and
 * removes that collection once it is empty. Sorting swaps in a new sorted Children instance and
 * raises a change. A command opens the purchase link and sends an analytics event.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Settings;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Models.UserTemplates;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.CollectionItems;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections
{
    public class XMembershipCollectionViewModel : BaseUserTemplatesTab<XMembershipTemplateCollectionViewModel>
    {
        private readonly ITemplatesProvider _templatesProvider;
        private readonly IUserCollectionTemplateFactory _userCollectionTemplateFactory;
        private readonly IDispatcher _dispatcher;
        private readonly ITemplateNotifier _templateNotifier;
        private readonly ITemplateReporter _templateReporter;
        private readonly ITemplatesTabNavigator _tabNavigator;
        private readonly ITemplateCollectionTabFactory _collectionTabFactory;
        private readonly IOnlineUrls _onlineUrls;
        private readonly Common.Infrastructure.Interfaces.Dialogs.IDialogCreator _dialogCreator;

        /// <summary>
        /// Created lazily by the GetMoreTemplatesCommand getter.
        /// </summary>
        private Prism.Commands.DelegateCommandBase _getMoreTemplatesCommand;

        public override PresetCollectionType CollectionType
        {
            get { return PresetCollectionType.Collection; }
        }

        public UserTemplateCollectionModel TemplateCollectionModel { get; }

        public Prism.Commands.DelegateCommandBase GetMoreTemplatesCommand
        {
            get 
            { 
                // Created on the first read and stored, so later reads return the same command
                // instance.
                return _getMoreTemplatesCommand ?? (_getMoreTemplatesCommand = new Prism.Commands.DelegateCommand(GetMoreTemplatesExecute)); 
            }
        }
 
 
        /// <summary>
        /// The protected setter lets SortCollections replace the whole instance.
        /// </summary>
        public override RangeObservableCollection<XMembershipTemplateCollectionViewModel> Children { get; protected set; } = new RangeObservableCollection<XMembershipTemplateCollectionViewModel>();

        public XMembershipCollectionViewModel(
            UserTemplateCollectionModel model,
            ITemplatesProvider templatesProvider,
            ITemplateNotifier templateNotifier,
            IDispatcher dispatcher,
            IUserCollectionTemplateFactory userCollectionTemplateFactory,
            ITemplatesTabNavigator tabNavigator,
            ITemplateCollectionTabFactory collectionTabFactory,
            IOnlineUrls onlineUrls,
            ITemplateReporter templateReporter,
            Common.Infrastructure.Interfaces.Dialogs.IDialogCreator dialogCreator,
            ICommonSettings settings)
            : base(model, dispatcher, tabNavigator, templateNotifier, settings)
        {
            // Exposed publicly. Its Name is also sent with the analytics event in
            // GetMoreTemplatesExecute.
            TemplateCollectionModel = model;
            _templatesProvider = templatesProvider;
            _templateNotifier = templateNotifier;
            _templateReporter = templateReporter;
            _userCollectionTemplateFactory = userCollectionTemplateFactory;
            _dispatcher = dispatcher;
            _tabNavigator = tabNavigator;
            _collectionTabFactory = collectionTabFactory;
            _onlineUrls = onlineUrls;
            _dialogCreator = dialogCreator;

            // Collections are loaded at construction; OnNavigateTo adds only those not already in
            // Children.
            IEnumerable<XMembershipTemplateCollectionViewModel> collections =
                  GetTemplateCollections().Select(CreateChild);

            // No sort call follows here, unlike the additions made in OnNavigateTo and
            // OnXMembershipCategoryLoaded.
            Children.AddRange(collections);
        }

        public override void OnNavigateTo()
        {
            // Both handlers are attached here and detached in OnNavigateFrom, so notifier events
            // only affect this tab while it is navigated to.
            _templateNotifier.XMembershipCategoryLoaded += OnXMembershipCategoryLoaded;
            _templateNotifier.TemplateCollectionDeleted += OnTemplateCollectionDeleted;

            // Collections already shown are matched by reference. ToList runs the query once;
            // without it, Any and AddRange would each enumerate it and build the view models
            // twice.
            IEnumerable<XMembershipTemplateCollectionViewModel> collections = GetTemplateCollections()
                .Where(m => Children.All(x => x.TemplateCollectionModel != m)).Select(CreateChild).ToList();

            // Only collections not already shown are added, so navigating back to a tab that is
            // already filled adds no second copy.
            if (collections.Any())
            {
                Children.AddRange(collections);
                // Sorting only happens when something was actually added.
                SortChildren();
            }

            base.OnNavigateTo();
        }

        public override void OnNavigateFrom()
        {
            _templateNotifier.XMembershipCategoryLoaded -= OnXMembershipCategoryLoaded;
            _templateNotifier.TemplateCollectionDeleted -= OnTemplateCollectionDeleted;
            
            base.OnNavigateFrom();
        }


        protected override bool GetIsTemplatesTabVisible()
        {
            return _templatesProvider.GetIsAnyXMembershipTemplates();
        }

        private void OnXMembershipCategoryLoaded(IReadOnlyCollection<INewTemplateCollectionModel> collections)
        {
            // Queued on the dispatcher. Every received collection is added, without the presence
            // check that OnNavigateTo uses.
            _dispatcher.BeginInvoke(() =>
            {
                foreach (var templateCollectionModel in collections)
                {
                    Children.Add(CreateChild(templateCollectionModel));                  
                }
                SortChildren();
            });
        }

        private void OnTemplateCollectionDeleted(INewTemplateCollectionModel model)
        {
            // Matched by reference and removed on the calling thread, unlike the other handlers
            // here, which go through the dispatcher. An unknown model changes nothing.
            XMembershipTemplateCollectionViewModel? template = Children.FirstOrDefault(x => x.TemplateCollectionModel == model);
            if (template != null)
            {
                Children.Remove(template);
            }
        }

        protected override void OnTemplateDeleted(INewTemplateModel templateModel)
        {
            // Both lookups run on the calling thread, and only the removal is queued on the
            // dispatcher.
            BaseTemplateViewModel? template = FindTemplateByModel(templateModel);
            XMembershipTemplateCollectionViewModel? collection = FindCollectionByTemplate(template);

            if (template != null && collection != null)
            {
                _dispatcher.BeginInvoke(() =>
                {
                    collection.Remove(template);

                    // A collection whose last template was just deleted is removed from the tab as
                    // well.
                    if (collection.Children.Count == 0)
                    {
                        Children.Remove(collection);
                    }
                });
            }
        }

        private BaseTemplateViewModel? FindTemplateByModel(INewTemplateModel templateModel)
        {
            // Searches the templates of every collection and returns the first one with the same
            // model reference.
            return Children.SelectMany(x => x.Children).FirstOrDefault(x => x.Model == templateModel);
        }

        private XMembershipTemplateCollectionViewModel? FindCollectionByTemplate(BaseTemplateViewModel? templateModel)
        {
            // Returns the first collection whose Children contain the template, compared with
            // Equals.
            return Children.FirstOrDefault(x => x.Children.Any(y => y.Equals(templateModel)));
        }

        private XMembershipTemplateCollectionViewModel CreateChild(INewTemplateCollectionModel templateCollectionModel)
        {
            // Returns a new instance on every call, and each new instance builds its own template
            // children through the factory in its constructor.
            return new XMembershipTemplateCollectionViewModel(templateCollectionModel, _dispatcher, _tabNavigator, _collectionTabFactory, _userCollectionTemplateFactory, _dialogCreator, _templateReporter);
        }

        private IEnumerable<INewTemplateCollectionModel> GetTemplateCollections()
        {
            return _templatesProvider.GetXMembershipCollections();
        }

        protected override void SortCollections()
        {
            // The comparer is configured from the currently selected sort type and order before
            // ordering.
            _presetCollectionComparer.SetComparerSettings(SortCollectionMenuItemSelected.PresetSortType, OrderTypeCollectionItemSelected.PresetSortType);
            var collections = Children.OrderBy(x => x, _presetCollectionComparer);

            // The lazy OrderBy is enumerated into a new collection instance. Because the instance
            // is replaced rather than reordered in place, the property change is raised so that
            // bindings pick up the new object.
            Children = new RangeObservableCollection<XMembershipTemplateCollectionViewModel>(collections);
            RaisePropertyChanged(nameof(Children));
        }

        private void GetMoreTemplatesExecute()
        {
            // Opens the BuyTemplates link first, then sends the analytics event tagged with this
            // tab's collection name.
            Common.Infrastructure.Logics.UrlManager.OpenUrl(_onlineUrls.BuyTemplates);
            Common.Web.Helpers.Analytics.Send(Common.Infrastructure.Logics.Special.AnalyticsEventsEnum.Button_Exec_RightTemplatesBuyTemplatesSelected, TemplateCollectionModel.Name);
        }
    }
}
