/*
 * Storage for sky replacement textures that keeps a separate list of promo items next to the full
 * item list. Each list is replaced by a fresh copy of the given sequence on its own update call,
 * and each stays null until that call.
 */
using System.Collections.Generic;
using System.Linq;
using Luminar.Filters.Interfaces;

namespace Luminar4.Filters.Models.Textures
{
	public interface ISkyReplacementTexturesStorage : ITexturesStorage
	{
		List<ITextureItem> PromoTextureItems { get; }

		void UpdatePromoItems(IEnumerable<ITextureItem> textureItems);
	}

	public class SkyReplacementTexturesStorage : ISkyReplacementTexturesStorage
	{
		public List<ITextureItem> AllTextureItems { get; private set; }

		public List<ITextureItem> PromoTextureItems { get; private set; }

		public void UpdateAllItems(IEnumerable<ITextureItem> allTextureItems)
		{
			AllTextureItems = allTextureItems.ToList();
		}

		public void UpdatePromoItems(IEnumerable<ITextureItem> textureItems)
		{
			PromoTextureItems = textureItems.ToList();
		}
	}
}
