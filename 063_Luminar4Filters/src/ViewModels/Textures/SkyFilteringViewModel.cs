/*
 * Specializes the base texture filtering view model for skies by overriding two label properties
 * with translated text, and passes its model and sky texture collection straight to the base
 * constructor.
 */
using Common.Localizer.Helpers;
using Common.Core.Helpers;
using Luminar4.Filters.Models.Textures;
using Luminar4.Filters.ViewModels;
using Luminar4.Filters.ViewModels.UtilsViewModel;
using Common.Filters;

namespace Luminar4.Filters.ViewModels.Textures
{
	public class SkyFilteringViewModel : BaseTextureFilteringViewModel
	{
		#region Protected Properties
		
		protected override string ShowCustomText
		{
			get { return "Show Custom Skies...".Translate(); }
		}

		protected override string ShowAllText
		{
			get { return "All Skies".Translate(); }
		}
		
		#endregion

		/// <summary>
		/// Adds no logic of its own: both arguments go unchanged to the base constructor.
		/// </summary>
		public SkyFilteringViewModel(
			ITexturesModel model, 
			BaseTextureItemsCollectionViewModel skyTexturesCollection)
			:
			base(
				model,
				skyTexturesCollection)
		{
		}
	}
}
