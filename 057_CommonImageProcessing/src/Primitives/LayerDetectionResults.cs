using System.Collections.Generic;

namespace Common.ImageProcessing.Primitives
{
    /// <summary>
    /// Stores the results of CoreML image analysis metrics
    /// </summary>
    public struct LayerDetectionResults
    {
        /// <summary>
        /// Indicates that the image has a sky probabilistically above a threshold chosen by product.
        /// </summary>
        public bool HasSky { get; }

        /// <summary>
        /// Indicates that the image has a skin probabilistically above a threshold chosen by product.
        /// </summary>
        public bool HasSkin { get; }

        /// <summary>
        /// Indicates that the image has a portrait probabilistically above a threshold chosen by product.
        /// </summary>
        public bool HasPortrait { get; }

        /// <summary>
        /// Indicates that the image has a portrait with a bokeh effect above a threshold chosen by product.
        /// </summary>
        public bool HasBokehPortrait { get; }

        /// <summary>
        /// Dictionary of keywords -> probabilities that are returned by CoreML after processing the sky segmentation mask.
        /// Using this dictionary incorrectly may lead to unintentional changes in SDK behaviour.
        /// Typical usage is to compare these values to a threshold chosen by product.
        /// </summary>
        public IReadOnlyDictionary<string, float> SkyClassification { get; }

        /// <summary>
        /// Each flag is the caller's verdict; this constructor applies no threshold itself.
        /// </summary>
        public LayerDetectionResults(bool hasSky, bool hasSkin, bool hasPortrait, bool hasBokehPortrait, IReadOnlyDictionary<string, float> skyClassification)
        {
            this.HasSky = hasSky;
            this.HasSkin = hasSkin;
            this.HasPortrait = hasPortrait;
            this.HasBokehPortrait = hasBokehPortrait;
            // The dictionary is stored as given, with no copy or null check, so SkyClassification
            // may be null. A default-constructed instance also leaves it null and all four flags
            // false.
            this.SkyClassification = skyClassification;
        }

        /// <summary>
        /// Compares two instances of LayerDetectionResults.
        /// </summary>
        /// <param name="other">Another instance of LayerDetectionResults.</param>
        /// <returns>
        /// True if results are equal, false otherwise.
        /// </returns>
        public bool Equals(LayerDetectionResults other)
        {
            // Only the four flags are compared; SkyClassification is ignored, so two results with
            // different sky scores still count as equal. This method does not override
            // object.Equals(object) or GetHashCode, so collections and boxed comparisons still use
            // default struct equality, which includes the dictionary reference.
            return this.HasSky == other.HasSky &&
                   this.HasSkin == other.HasSkin &&
                   this.HasPortrait == other.HasPortrait &&
                   this.HasBokehPortrait == other.HasBokehPortrait;
        }
    }
}
