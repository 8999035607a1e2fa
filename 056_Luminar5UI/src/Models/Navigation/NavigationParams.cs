/*
 * Carries the input for a panorama dialog: either a list of images for a plain panorama or a set
 * of HDR brackets, plus panorama and HDR settings. Each constructor fills one of the two sources
 * and leaves the other null, so the receiver can tell the two kinds of input apart.
 */
using Common.ImageProcessing.Primitives;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Models;
using System.Collections.Generic;

namespace Luminar5.UI.Models.Navigation
{
    public struct NavigationParams
    {
        /// <summary>
        /// Null when the value was built from brackets.
        /// </summary>
        public List<IDAMImageModel> Images;
        public PanoramaSettings Settings;
        /// <summary>
        /// Null when the value was built from an image list.
        /// </summary>
        public IEnumerable<IBracketViewModel> Brackets;
        public ExtensionHDRSettings HDRSettings;

        /// <summary>
        /// Plain panorama: no brackets, and the HDR settings are a new default instance.
        /// </summary>
        public NavigationParams(List<IDAMImageModel> images, PanoramaSettings settings)
        {
            Images = images;
            Settings = settings;
            Brackets = null;
            this.HDRSettings = new ExtensionHDRSettings();
        }

        /// <summary>
        /// Every field is assigned explicitly so the struct is fully initialized.
        /// </summary>
        public NavigationParams(IEnumerable<IBracketViewModel> brackets, PanoramaSettings settings, ExtensionHDRSettings hdrSettings)
        {
            Brackets = brackets;
            Settings = settings;
            this.HDRSettings = hdrSettings;
            Images = null;
        }

        /// <summary>
        /// HDR input with no panorama settings given, so a new default PanoramaSettings is used.
        /// </summary>
        public NavigationParams(IEnumerable<IBracketViewModel> brackets, ExtensionHDRSettings hdrSettings)
        {
            Brackets = brackets;
            HDRSettings = hdrSettings;
            Settings = new PanoramaSettings();
            Images = null;
        }
    }
}
