using System.Collections.Generic;
using System.Linq;
using Common.Core.MiplModels;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Extensions.Modules
{
	/// <summary>
	/// The engine's bracket checks over catalogue images.
	/// </summary>
	public static class HdrWrapperExtensions
	{
		/// <summary>
		/// Empty when the images, a bracket with an image moved into it, can be merged; else why not.
		/// </summary>
		public static string GetPathsErrorOnManualAdd(this HdrWrapper wrapper, List<IDAMImageModel> images)
		{
			return wrapper.GetHDRPathesError(images.Select(image => image.GetImagePath()).ToArray());
		}
	}
}
