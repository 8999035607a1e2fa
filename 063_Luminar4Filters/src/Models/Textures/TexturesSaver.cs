/*
 * Copies a chosen texture file into the provider's custom resources directory, keeping the file
 * name of the given output path. It creates the directory when absent and overwrites a file of the
 * same name.
 */
using Common.Core.Storages.Files;
using Common.Infrastructure.Logics.Loggers;
using System;
using System.IO;

namespace Luminar4.Filters.Models.Textures
{
	public class TexturesSaver
	{
		private readonly IResourcesProvider _resourcesProvider;

		public TexturesSaver(IResourcesProvider resourcesProvider)
		{
			_resourcesProvider = resourcesProvider;
		}

		public bool TrySaveToCustomResources(string pathToSourceFile, string pathToOutputFile, out string resultFile)
		{
			var directoryName = _resourcesProvider.GetCustomResourcesDirectoryPath();
			var fileName = Path.GetFileName(pathToOutputFile);
			resultFile = null;
			// An empty file name returns false without touching the disk, and resultFile stays
			// null.
			if (!string.IsNullOrEmpty(fileName))
			{
				try
				{
					if (!Directory.Exists(directoryName))
					{
						Directory.CreateDirectory(directoryName);
					}

					var fullFileName = Path.Combine(directoryName, fileName);
					File.Copy(pathToSourceFile, fullFileName, true);

					resultFile = fullFileName;

					return true;
				}
				catch (Exception ex)
				{
					Log.Warning(ex.Message, null);
				}
			}
			return false;
		}
	}
}
