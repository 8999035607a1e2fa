/*
 * Bundles a document, a preset and the BitmapSource rendered for it. All three are set once by the
 * constructor and exposed through get-only properties.
 */
using System.Windows.Media.Imaging;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;

namespace Common.Core.DataModels
{
    /// <summary>
    /// A preset's preview rendered on a document.
    /// </summary>
    public class PresetUpdateResult
    {
        public PresetUpdateResult(IImageDocument document, IFiltersGroupDTO preset, BitmapSource image)
        {
            Document = document;
            Preset = preset;
            Image = image;
        }

        public IImageDocument Document { get; }

        public IFiltersGroupDTO Preset { get; }

        public BitmapSource Image { get; }
    }
}
