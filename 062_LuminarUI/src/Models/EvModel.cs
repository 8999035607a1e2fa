using System;
using System.Collections.Generic;
using System.Linq;
using Luminar.DAM.Core.Models;

namespace Luminar.UI.Models
{
    /// <summary>
    /// The exposure of bracketed shots, each in stops from the middle exposure of the set (0 EV),
    /// worked out from their shutter speed, aperture and ISO.
    /// </summary>
    public class EvModel
    {
        /// <summary>
        /// Each image with its exposure in stops, to one decimal; an image whose shutter speed or
        /// aperture is not known is given 0.
        /// </summary>
        public List<Tuple<IDAMImageModel, double>> CalculateImagesEv(IList<IDAMImageModel> images)
        {
            var light = images.ToDictionary(image => image, GetLight);
            var known = light.Values.Where(value => value.HasValue).Select(value => value.Value).OrderBy(value => value).ToList();
            var middle = known.Count > 0 ? known[(known.Count - 1) / 2] : 0;
            return images.Select(image => Tuple.Create(image, light[image].HasValue ? Math.Round(light[image].Value - middle, 1) : 0d))
                         .ToList();
        }

        /// <summary>
        /// The exposure as the list shows it: to one decimal.
        /// </summary>
        public double ConvertToVisualValueEv(double ev)
        {
            return Math.Round(ev, 1);
        }

        /// <summary>
        /// The light an exposure lets in, in stops: longer, wider and more sensitive is brighter.
        /// </summary>
        private static double? GetLight(IDAMImageModel image)
        {
            var attributes = image.ImageAttributesModel;
            if (attributes == null || attributes.ShutterSpeed <= 0 || attributes.Aperture <= 0)
            {
                return null;
            }

            var iso = attributes.ISO > 0 ? attributes.ISO : 100;
            return Math.Log2(attributes.ShutterSpeed) - 2 * Math.Log2(attributes.Aperture) + Math.Log2(iso / 100d);
        }
    }
}
