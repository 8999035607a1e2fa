/*
 * Texture model for augmented sky. Custom textures live in a directory given by the resource
 * provider, and the chosen custom texture path is stored in settings. The custom directory path
 * and both default preview folder paths are read once in the constructor, and the getters return
 * those cached values. Custom resources are labelled with a category equal to the custom
 * directory's folder name.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.DataModels;
using Common.Core.Storages.Files;
using Common.Files.Helpers;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Settings;
using Luminar.Filters.Models;
using Luminar.Filters.Models.Effects;
using Luminar.Filters.Models.Filters;
using MiplWrapper;

namespace Luminar4.Filters.Models.Textures
{
    internal class AugmentedSkyTexturesModel : TexturesModel
    {
        private readonly ComboBoxModel _blendTypeEffect;
        private readonly EffectModel _useCornersEffect;

        private readonly string _customResourcePath;
        private readonly string _customCategory;
        private readonly string _defaultResourcePreviewInfo;
        private readonly string _defaultResourceSelectedPreviewInfo;


        public AugmentedSkyTexturesModel(ITextureDataModel datamodel,
            ComboBoxModel blendTypeEffect, EffectModel useCornersEffect, ICommonSettings settings,
            IResourcesProvider resourcesProvider, IAnalyticsSender analyticsSender) 
            : base(datamodel, settings, resourcesProvider, analyticsSender)
        {
            _blendTypeEffect = blendTypeEffect;
            _useCornersEffect = useCornersEffect;

            // Provider paths are read once here; later changes on the provider side are not seen
            // by this instance.
            _customResourcePath = resourcesProvider.GetCustomResourcesDirectoryPath();
            // DirectoryInfo.Name takes the last path segment, so "Skies/Custom" gives "Custom".
            _customCategory = new DirectoryInfo(_customResourcePath).Name;
            // These two folders are read by AugmentedSkyTextureViewModel at construction to find
            // the built-in preview images.
            _defaultResourcePreviewInfo = resourcesProvider.GetDefaultPreviewFolderPath();
            _defaultResourceSelectedPreviewInfo = resourcesProvider.GetDefaultSelectedPreviewFolderPath();
        }

        public override void SetTexture(ResourceInfo resourceInfo)
        {
            SetTextureAsync(resourceInfo).DontAwaitLogError();
        }

        public override string GetDefaultPreviewFolderPath()
        {
            return _defaultResourcePreviewInfo;
        }

        public override string GetDefaultSelectedPreviewFolderPath()
        {
            return _defaultResourceSelectedPreviewInfo;
        }

        private Task SetTextureAsync(ResourceInfo resourceInfo)
        {
            return null;
        }

        public override ResourceInfo CreateCustomResourceInfo(string pathToFile)
        {
            // Every custom resource gets the custom folder's name as its category, whatever folder
            // the file itself is in.
            return new ResourceInfo(pathToFile, _customCategory);
        }

        public override string GetCustomTextureFilePath()
        {
            // Reads the same setting that SaveToSettings writes, so a saved path is what this
            // later returns.
            return Settings.GetAugmentedSkyTexture();
        }

        public override string GetCustomTextureFolderPath()
        {
            return _customResourcePath;
        }

        public override void SaveToSettings(string pathToFile)
        {
            Settings.SetAugmentedSkyTexture(pathToFile);
        }

        private static double GetBlendTypeValueFromTexture(ResourceInfo resourceInfo)
        {
            if (resourceInfo == null)
                return 0;

            string blendTypeValue = resourceInfo.Category?.ToUpperInvariant();

            if (TryGetBlendTypeValueFromResourcePath(resourceInfo.FilePath, out var tmpBlendTypeValue))
                blendTypeValue = tmpBlendTypeValue;

            switch (blendTypeValue)
            {
                case "LIGHTEN":
                    return 0;               
                case "ALPHA BLEND":
                    return 1;               
                case "MULTIPLY":
                    return 2;               
                case "ADD":
                    return 3;               
                case "SCREEN":
                    return 4;                
                default:
                    return 0;
            }
        }

        private static bool TryGetBlendTypeValueFromResourcePath(string filePath, out string blendTypeValue)
        {
            string fileExtension = Path.GetExtension(filePath);
            if (ImageFileTypes.GetExtensions(ImageFileTypeEnum.Png).Contains(fileExtension))
            {
                blendTypeValue = "ALPHA BLEND";
                return true;
            }

            if (ImageFileTypes.GetExtensions(ImageFileTypeEnum.Jpeg).Contains(fileExtension))
            {
                blendTypeValue = "SCREEN";
                return true;
            }

            blendTypeValue = null;
            return false;
        }
    }
}
