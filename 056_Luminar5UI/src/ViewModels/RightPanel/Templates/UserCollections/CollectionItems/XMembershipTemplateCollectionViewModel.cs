/*
 * Wraps one template collection model as a view model that holds one child view model per template
 * in the collection. The constructor fills Children straight away by passing each child model
 * through the injected user collection factory, in the model's own order. Remove keeps the view
 * and the model in step: it drops the view model from Children and tells the collection model to
 * drop the matching template model. Dispose runs the base disposal first and then disposes every
 * child.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Extensions;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Models.UserTemplates;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using Common.Infrastructure.Interfaces.Dialogs;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.CollectionItems
{
    public class XMembershipTemplateCollectionViewModel : TemplateCollectionViewModel, IDisposable
    {
        private readonly IUserCollectionTemplateFactory _userCollectionTemplateFactory;
        /// <summary>
        /// Kept so that Remove can update the underlying collection model as well as the visible
        /// list.
        /// </summary>
        private readonly INewTemplateCollectionModel _templateCollectionModel;

        public string Caption { get; }

        public RangeObservableCollection<BaseTemplateViewModel> Children { get; } = new RangeObservableCollection<BaseTemplateViewModel>();

        public XMembershipTemplateCollectionViewModel(INewTemplateCollectionModel templateCollectionModel,
            IDispatcher dispatcher,
            ITemplatesTabNavigator tabNavigator,
            ITemplateCollectionTabFactory factory,
            IUserCollectionTemplateFactory userCollectionTemplateFactory,
            IDialogCreator dialogCreator,
            ITemplateReporter templateReporter)
            : base(templateCollectionModel, dispatcher, tabNavigator, factory, dialogCreator, templateReporter)
        {
            _templateCollectionModel = templateCollectionModel;
            _userCollectionTemplateFactory = userCollectionTemplateFactory;

            Caption = templateCollectionModel.Name;

            // Init runs inside the constructor, so Children is already complete when the object is
            // returned. Children added to the model later are not picked up by this call.
            Init(templateCollectionModel);
        }

        private void Init(INewTemplateCollectionModel templateCollectionModel)
        {
            foreach (INewTemplateModel templateModel in templateCollectionModel.Children)
            {
                BaseCollectionTemplateViewModel? template = CreateChild(templateModel);
                Children.Add(template);
            }
        }

        private BaseCollectionTemplateViewModel CreateChild(INewTemplateModel templateModel)
        {
            return _userCollectionTemplateFactory.CreateViewModel(templateModel);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Children are disposed after base.Dispose. The collection itself is not cleared.
            Children.ForEachNullSafe(x => x.Dispose());
        }

        public void Remove(BaseTemplateViewModel template)
        {
            Children.Remove(template);
            // The model is updated after the view list. If template is null, RemoveChild receives
            // null through the null-conditional access.
            _templateCollectionModel.RemoveChild(template?.Model);
        }
    }
}
