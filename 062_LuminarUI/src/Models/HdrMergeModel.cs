/*
 * Holds HDR merge option values in two near-identical structs, plus a registry that maps view
 * names to view types. HdrMergeProcessingSettings picks the deghost reference image by index,
 * while HdrMergeSettings picks it by name.
 */
using System.Collections.Generic;
using System;

namespace Luminar.UI.Models
{
    public struct HdrMergeProcessingSettings
    {
        public bool AutoAlignment { get; set; }
        public bool Deghost { get; set; }
        public bool LensCorrection { get; set; }
        public int DeghostAmount { get; set; }
        public bool ChromaticAberrations { get; set; }
        public bool SingleImageHDR { get; set; }
        public bool Denoise { get; set; }
        public int DeghostCommonReference { get; set; }
        public int DeghostReferenceImageIndex { get; set; }

        /// <summary>
        /// Runs only for new HdrMergeProcessingSettings(); default(HdrMergeProcessingSettings)
        /// skips it and leaves SingleImageHDR and Denoise false instead of true.
        /// </summary>
        public HdrMergeProcessingSettings()
        {
            AutoAlignment = false;
            Deghost = false;
            LensCorrection = false;
            ChromaticAberrations = false;
            SingleImageHDR = true;
            Denoise = true;
            DeghostCommonReference = 0;
            DeghostAmount = 0;
            DeghostReferenceImageIndex = 0;
        }
    }

    public struct HdrMergeSettings
    {
        public bool AutoAlignment { get; set; }
        public bool Deghost { get; set; }
        public int DeghostAmount { get; set; }
        public bool LensCorrection { get; set; }
        public bool ChromaticAberrations { get; set; }
        public bool SingleImageHDR { get; set; }
        public bool Denoise { get; set; }
        public int DeghostCommonReference { get; set; }
        public string DeghostReferenceImageName { get; set; }

        public HdrMergeSettings()
        {
            AutoAlignment = false;
            Deghost = false;
            LensCorrection = false;
            ChromaticAberrations = false;
            SingleImageHDR = true;
            Denoise = true;
            DeghostCommonReference = 0;
            // Empty rather than null after new HdrMergeSettings(), but a default instance still
            // carries a null name.
            DeghostReferenceImageName = string.Empty;
            DeghostAmount = 0;
        }
    }

    public static class HdrMergeViews
    {
        public static Dictionary<String, Type> ViewsDictionary { get; }

        static HdrMergeViews()
        {
            // Starts empty; the property has no setter, but any caller can still add entries to
            // the dictionary itself.
            ViewsDictionary = new();
        }

        /// <summary>
        /// nameof yields the property names as text, so these return "HDRBrackets" and
        /// "Processing".
        /// </summary>
        public static String HDRBrackets => nameof(HDRBrackets);
        public static String Processing => nameof(Processing);

    }
}
