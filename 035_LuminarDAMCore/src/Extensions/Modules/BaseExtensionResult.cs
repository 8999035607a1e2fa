using System.Collections.Generic;
using Common.ImageProcessing.Primitives;

namespace Luminar.DAM.Core.Extensions.Modules
{
	/// <summary>
	/// An extension's rendered result with the items it was made from and the image it stands beside.
	/// </summary>
	public class BaseExtensionResult<T>
	{
		public IExportImageInfo ExportImageInfo { get; }
		public IEnumerable<T> Items { get; }
		public string ReferenceFilePath { get; }
		public string ReferenceFileName { get; }

		public BaseExtensionResult(IExportImageInfo exportImageInfo, IEnumerable<T> items, string referenceFilePath, string referenceFileName)
		{
			ExportImageInfo = exportImageInfo;
			Items = items;
			ReferenceFilePath = referenceFilePath;
			ReferenceFileName = referenceFileName;
		}
	}
}
