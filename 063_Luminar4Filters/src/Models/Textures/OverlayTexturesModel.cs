/*
 * Specializes the shared textures model for overlay textures. The custom texture path goes to and
 * comes from the overlay entries in the common settings. Unlike the color transfer and sky
 * variants, the constructor takes the general IResourcesProvider interface, and custom textures
 * live in the directory that provider reports.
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
	public class OverlayTexturesModel : TexturesModel
	{
		private readonly string _customResourcePath;
		private readonly string _customCategory;

		public OverlayTexturesModel(ITextureDataModel datamodel, ICommonSettings settings,
			IResourcesProvider resourcesProvider, IAnalyticsSender analyticsSender, IExtensionsManager extensionsManager, IFileSystem fileSystem)
			: base(datamodel, settings, resourcesProvider, analyticsSender, extensionsManager, fileSystem)
		{
			_customResourcePath = resourcesProvider.GetCustomResourcesDirectoryPath();
			// The category is the directory's last path segment, so a path ending in
			// \Custom\Overlays gives Overlays; every custom ResourceInfo built here is tagged with
			// it.
			_customCategory = new DirectoryInfo(_customResourcePath).Name;
		}

		public override void SaveToSettings(string pathToFile)
		{
			Settings.SetCustomOverlayTexture(pathToFile);
		}

		public override string GetCustomTextureFilePath()
		{
			return Settings.GetCustomOverlayTexture();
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
