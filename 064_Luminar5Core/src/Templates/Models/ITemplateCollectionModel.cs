/*
 * Contract for a template collection: a navigable, sorted, visual container of templates with a
 * GUID, promo flag and purchase link.
 */
using System.IO.Abstractions;
using Common.Infrastructure.Images;
using Luminar5.Core.Templates.Navigation;

namespace Luminar5.Core.Templates.Models
{
	public interface ITemplateCollectionModel: ISuggestedItem, IChildContainer<ITemplateModel>, ISortedItem, INavigationItem, IVisualItem
	{
		void ExitLookPreviewMode();
		
		string AnalyticsName { get; }
		
		string Guid { get; }
		
		bool IsPromoVersion { get; }
		
		string PurchaseLink { get; }
	}
}
