/*
 * Holds the value lists that a filtering menu is built from: camera names and file formats as
 * text, and ISO, focal length, aperture and shutter speed values as floats.
 */
using System.Collections.Generic;

namespace Luminar.DAM.Gallery.MenuItems.GalleryHeader.Filtering
{
    public class FilteringMenuData
    {
        public List<string> Cameras { get; }
        public List<float> Isos { get; }
        public List<float> FocalLengths { get; }
        public List<float> Apertures { get; }
        public List<float> ShutterSpeeds { get; }
        public List<string> FileFormats { get; }
        /// <summary>
        /// The lists are stored as given, without copying, so later changes made by the caller show
        /// through the properties.
        /// </summary>
        public FilteringMenuData(List<string> cameras, List<float> isos, List<float> focalLengths, List<float> apertures, List<float> shutterSpeeds, List<string> fileFormats)
        {
            Cameras = cameras;
            Isos = isos;
            FocalLengths = focalLengths;
            Apertures = apertures;
            ShutterSpeeds = shutterSpeeds;
            FileFormats = fileFormats;
        }
    }
}
