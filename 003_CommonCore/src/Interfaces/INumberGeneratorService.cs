/*
 * Supplies layer name numbers based on the existing layers, new uint IDs and GUIDs as strings.
 */
using System.Collections.Generic;

namespace Common.Core.Interfaces
{
	public interface INumberGeneratorService
	{
		int GetNextLayerNameNumber(IEnumerable<ILayer> layers);

		uint GetNextID();

		string GetNextGUID();
	}
}
