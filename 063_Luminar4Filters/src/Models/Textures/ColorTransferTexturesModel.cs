/*
 * Specializes the shared textures model for color transfer textures. The path of the user's custom
 * texture is saved to and read from the color transfer entries in the common settings. Custom
 * textures live in the directory reported by the color transfer resources provider, which the
 * constructor asks for by its concrete type.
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
	public class ColorTransferTexturesModel : TexturesModel
	{
		private readonly string _customResourcePath;
		private readonly string _customCategory;

		public ColorTransferTexturesModel(ITextureDataModel datamodel, ICommonSettings settings,
			ColorTransferResourcesProvider resourcesProvider, IAnalyticsSender analyticsSender, IExtensionsManager extensionsManager, IFileSystem fileSystem)
			: base(datamodel, settings, resourcesProvider, analyticsSender, extensionsManager, fileSystem)
		{
			_customResourcePath = resourcesProvider.GetCustomResourcesDirectoryPath();
			// The category is the directory's last path segment, so a path ending in \Custom\Looks
			// gives Looks; every custom ResourceInfo built here carries it.
			_customCategory = new DirectoryInfo(_customResourcePath).Name;
		}

		public override void SaveToSettings(string pathToFile)
		{
			Settings.SetCustomColorTransferTexture(pathToFile);
		}

		public override string GetCustomTextureFilePath()
		{
			return Settings.GetCustomColorTransferTexture();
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
