/*
 * Provides a template collection view model for suggested templates that differs from the base
 * only in how it shows details. Showing details asks the collection tab factory for a
 * suggested-collection details tab built from this collection's model. It then navigates to that
 * tab and sends a TemplateCategoryDetail analytics event with the collection's AnalyticsName.
 */
using Common.Core.Interfaces.Tutorial.ToolTips;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Luminar.Libraries.Core.DependencyInjectionIL;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Dialogs;
using Luminar5.Core.Templates.Exceptions;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Storages;
using Luminar5.UI.ViewModels.RightPanel.Templates.Dialogs;

namespace Luminar5.UI.ViewModels.RightPanel.Templates
{
	public class SuggestedTemplateCollectionViewModel : TemplateCollectionViewModel
	{	
		/// <summary>
		/// These keep the same navigator and factory instances that are also passed to the base
		/// constructor, for use in ShowDetailsExecute.
		/// </summary>
		private readonly ITemplatesTabNavigator _tabNavigator;
		private readonly ITemplateCollectionTabFactory _factory;
		
		public SuggestedTemplateCollectionViewModel(INewTemplateCollectionModel templateCollectionModel, IDispatcher dispatcher,
			ITemplatesTabNavigator tabNavigator, ITemplateCollectionTabFactory factory, IDialogCreator dialogCreator, ITemplateReporter templateReporter)
			: base(templateCollectionModel, dispatcher, tabNavigator, factory, dialogCreator, templateReporter)
		{
			_tabNavigator = tabNavigator;
			_factory = factory;
		}

		protected override void ShowDetailsExecute()
		{
			// The details tab is built from the current TemplateCollectionModel each time, so it
			// reflects the collection's state at that moment.
			var details = _factory.GetSuggestedTemplateCollectionDetails(TemplateCollectionModel);
			_tabNavigator.Navigate(details);
			// Sent only after navigation is requested, with the collection's analytics name rather
			// than a display name.
			Analytics.Send(AnalyticsEventsEnum.TemplateCategoryDetail, TemplateCollectionModel.AnalyticsName);
		}
	}
}
