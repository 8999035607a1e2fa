/*
 * Declares a template collection view model for promotional suggestions that adds no behaviour of
 * its own.
 */
using Common.Core.Interfaces.Tutorial.ToolTips;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Filters;
using Common.Infrastructure.Interfaces.ImageProcessing;
using Common.Infrastructure.Interfaces.Observables;
using Luminar.Libraries.Core.DependencyInjectionIL;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Common.Infrastructure.ImageProcessing;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Storages;
using Common.Infrastructure.Interfaces.Dialogs;

namespace Luminar5.UI.ViewModels.RightPanel.Templates
{
	public class SuggestedPromoCollectionViewModel : TemplateCollectionViewModel
	{
		/// <summary>
		/// Passes every argument unchanged to TemplateCollectionViewModel, so it behaves like the
		/// base collection while remaining a separate type.
		/// </summary>
		public SuggestedPromoCollectionViewModel(INewTemplateCollectionModel templateCollectionModel, IDispatcher dispatcher,
			ITemplatesTabNavigator tabNavigator, ITemplateCollectionTabFactory factory, IDialogCreator dialogCreator, ITemplateReporter templateReporter)
			: base(templateCollectionModel, dispatcher, tabNavigator, factory, dialogCreator, templateReporter)
		{
		}
	}
}
