using System.Collections.Generic;
using Common.ImageProcessing.Primitives;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Models;

namespace Luminar.UI.Interfaces
{
    /// <summary>
    /// Bridges panorama plugin items to the extension navigation and restores saved settings.
    /// </summary>
    public interface IPanoramaPluginAdapter
    {
        bool IsHDRSettingsEnabled { get; }

        /// <summary>
        /// List of Panorama items to use on extension navigation layout
        /// </summary>
        IList<IBracketExtensionItem> PanoramaItems { get; }

        /// <summary>
        /// Path to the reference/base image to be used as Deghost reference
        /// index in step 2 for stack images to verify if the index should be disabled
        /// </summary>
        string ReferenceImagePath { get; set; }

        /// <summary>
        /// Pass the restored panorama settings
        /// </summary>
        /// <param name="imagesPaths">The selected images</param>
        /// <param name="panoramaSettings">The panorama settings to restore</param>
        object GetNavigationParams(List<IDAMImageModel> imagesPaths, PanoramaSettings panoramaSettings);

        /// <summary>
        /// Pass the restored HDR and panorama settings
        /// </summary>
        /// <param name="panoramaSettings">The panorama settings to restore</param>
        /// <param name="hdrSettings">The hdr settings to restore</param>
        object GetNavigationParams(PanoramaSettings panoramaSettings,
            ExtensionHDRSettings hdrSettings);

        /// <summary>
        /// Used to initialize the adapter with the extensions available if they exist
        /// </summary>
        /// <param name="items">The list of panorama extension items</param>
        void Init(IList<IPanoramaExtensionItem> items);

        /// <summary>
        /// In case a reference image was selected return the item index to disable it on step 2
        /// </summary>
        /// <param name="imagePath">Path to the selected image. Null if not found</param>
        int GetDeghostReferenceImageIndex(string imagePath);
    }
}
