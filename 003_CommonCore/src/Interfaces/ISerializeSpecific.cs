/*
 * Type-specific part of saving: adds data to a plist node, lists cached file names and gives a
 * filter type's saved identifier.
 */
using System.Collections.Generic;
using Common.Infrastructure.Enums;
using PListNet.Nodes;

namespace Common.Core.Interfaces
{
	public interface ISerializeSpecific
	{
		List<string> CachedFilesNames { get; }

		void AdditionData(DictionaryNode node, bool saveOriginalImage = true);

		string SerializeFilterIdentifier(Common.Infrastructure.Enums.Filters filterType);
	}
}
