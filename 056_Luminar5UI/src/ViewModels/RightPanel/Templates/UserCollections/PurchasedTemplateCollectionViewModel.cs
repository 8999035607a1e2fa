/*
 * Wraps one purchased template collection model for display. The constructor records the model's
 * name as Caption and builds one view model per child template model through the collection
 * template factory, in model order. Remove keeps the view model list and the underlying model in
 * step by removing from both, and Dispose releases the base state before the child view models.
 */
using System;
using System.Collections.Generic;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Dialogs;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.CollectionItems;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections
{
    public class PurchasedTemplateCollectionViewModel : TemplateCollectionViewModel, IDisposable
    {
        private readonly IUserCollectionTemplateFactory _userCollectionTemplateFactory;
        private readonly INewTemplateCollectionModel _templateCollectionModel;

        public string Caption { get; }

        public RangeObservableCollection<BaseTemplateViewModel> Children { get; } = new RangeObservableCollection<BaseTemplateViewModel>();

        public PurchasedTemplateCollectionViewModel(INewTemplateCollectionModel templateCollectionModel, IDispatcher dispatcher,
            ITemplatesTabNavigator tabNavigator, ITemplateCollectionTabFactory factory,
            IUserCollectionTemplateFactory userCollectionTemplateFactory, IDialogCreator dialogCreator,
            ITemplateReporter templateReporter) 
            : base(templateCollectionModel, dispatcher, tabNavigator, factory, dialogCreator, templateReporter)
        {
            _templateCollectionModel = templateCollectionModel;
            _userCollectionTemplateFactory = userCollectionTemplateFactory;
            // Read only once, so a later rename of the model does not change Caption.
            Caption = templateCollectionModel.Name;
            Init(templateCollectionModel);
        }

        private void Init(INewTemplateCollectionModel templateCollectionModel)
        {
            // A model with no children leaves Children empty.
            foreach (var childModel in templateCollectionModel.Children)
            {
				var viewModel = CreateChild(childModel);
				Children.Add(viewModel);
            }
        }

		private BaseCollectionTemplateViewModel CreateChild(INewTemplateModel templateModel)
		{
			return _userCollectionTemplateFactory.CreateViewModel(templateModel);
		}

        public override void Dispose()
        {
            // The base is disposed first, then each child template view model through
            // ForEachNullSafe.
            base.Dispose();
            Children.ForEachNullSafe(x => x.Dispose());
        }

        public void Remove(BaseTemplateViewModel template)
        {
            // The view model list is updated before the model. When template is null,
            // template?.Model passes null to RemoveChild.
            Children.Remove(template);
            _templateCollectionModel.RemoveChild(template?.Model);
        }
    }
}
