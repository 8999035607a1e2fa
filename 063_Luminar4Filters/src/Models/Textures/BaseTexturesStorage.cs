/*
 * Holds the latest texture items; UpdateAllItems replaces them with a new list copied from the
 * sequence, and the list is null until the first call.
 */
using System.Collections.Generic;
using System.Linq;
using Luminar.Filters.Interfaces;

namespace Luminar4.Filters.Models.Textures
{
	public class BaseTexturesStorage : ITexturesStorage
	{
		public List<ITextureItem> AllTextureItems { get; private set; }

		public void UpdateAllItems(IEnumerable<ITextureItem> allTextureItems)
		{
			AllTextureItems = allTextureItems.ToList();
		}
	}
}
