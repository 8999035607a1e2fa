using System.Collections.Generic;
using Common.ImageProcessing.Primitives;

namespace Luminar.DAM.Core.Extensions.Modules
{
	/// <summary>
	/// The result of an extension run from the catalogue.
	/// </summary>
	public class ExtensionResult<T> : BaseExtensionResult<T>
	{
		public ExtensionResult(IExportImageInfo exportImageInfo, IEnumerable<T> items, string referenceFilePath, string referenceFileName)
			: base(exportImageInfo, items, referenceFilePath, referenceFileName)
		{
		}
	}
}
