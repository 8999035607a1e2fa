/*
 * Bracket rules for panorama frames: a 15-second window instead of 30, and an exposure test that
 * ignores EV.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Luminar.DAM.Core.Extensions.Interfaces;

namespace Luminar.DAM.Core.Models.Extensions
{
    public class PanoramaBracketModel : BracketModel
    {
        public override int AdditionalExposureTime => 15;

        /// <summary>
        /// A candidate is refused as soon as any existing frame has the same bias and ISO, whatever
        /// its shutter speed or aperture.
        /// </summary>
        protected override bool CheckCalcEV(ObservableCollection<IBracketExtensionItem> images, IBracketExtensionItem image)
        {
            bool result = true;

            if (images.Any(i => i.ExifData.ExposureBiasValue == image.ExifData.ExposureBiasValue &&
                                i.ExifData.ISOSpeedRatings == image.ExifData.ISOSpeedRatings))
            {
                result = false;
            }

            return result;
        }
    }
}
