/*
 * Specializes the base texture filtering view model with translated reference labels for its
 * custom and all options, passing the model and item collection unchanged to the base constructor.
 */
using Common.Localizer.Helpers;
using Common.Web.Exstensions;
using Luminar4.Filters.Models.Binary;
using Luminar4.Filters.Models.Textures;
using Luminar4.Filters.ViewModels.Binary;
using Prism.Events;
using Unity.Resolution;

namespace Luminar4.Filters.ViewModels.Textures
{
	public class ColorTransferFilteringViewModel : BaseTextureFilteringViewModel
  {
		/// <summary>
		/// Expression-bodied, so the label is translated again on every read rather than once at
		/// construction.
		/// </summary>
		protected override string ShowCustomText => "Show Custom References...".Translate();
		protected override string ShowAllText => "All References".Translate();

		public ColorTransferFilteringViewModel(ITexturesModel model, BaseTextureItemsCollectionViewModel texturesCollection) : base(model, texturesCollection)
		{

		}

	}
}
