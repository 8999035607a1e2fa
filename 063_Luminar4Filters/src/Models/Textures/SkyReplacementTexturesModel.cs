/*
 * Specializes the shared textures model for sky replacement textures. The custom texture path is
 * saved to and read from the sky entries in the common settings. Custom skies live in the
 * directory reported by the sky replacement resources provider, which the constructor takes by its
 * concrete type.
 */
using Common.Core.DataModels;
using Common.Core.Storages.Files;
using Common.Infrastructure.Interfaces;
using Common.Settings;
using Common.Web.Interfaces;
using Luminar.Filters.Models.Effects;
using System.IO;
using System.IO.Abstractions;

namespace Luminar4.Filters.Models.Textures
{
	public class SkyReplacementTexturesModel : TexturesModel
	{
		private readonly string _customResourcePath;
		private readonly string _customCategory;

		public SkyReplacementTexturesModel(ITextureDataModel datamodel,
			ICommonSettings settings, SkyReplacementResourcesProvider resourcesProvider, IAnalyticsSender analyticsSender, IExtensionsManager extensionsManager, IFileSystem fileSystem)
			: base(datamodel, settings, resourcesProvider, analyticsSender, extensionsManager, fileSystem)
		{
			_customResourcePath = resourcesProvider.GetCustomResourcesDirectoryPath();
			// The category is the directory's last path segment, so a path ending in \Custom\Skies
			// gives Skies; each custom ResourceInfo built here carries it.
			_customCategory = new DirectoryInfo(_customResourcePath).Name;
		}

		public override void SaveToSettings(string pathToFile)
		{
			Settings.SetCustomSkyTexture(pathToFile);
		}

		public override string GetCustomTextureFilePath()
		{
			return Settings.GetCustomSkyTexture();
		}

		public override ResourceInfo CreateCustomResourceInfo(string pathToFile)
		{
			return new ResourceInfo(pathToFile, _customCategory);
		}

		public override string GetDefaultPreviewFolderPath()
		{
			return string.Empty;
		}

		public override string GetDefaultSelectedPreviewFolderPath()
		{
			return string.Empty;
		}

		public override string GetCustomTextureFolderPath()
		{
			return _customResourcePath;
		}
	}
}
