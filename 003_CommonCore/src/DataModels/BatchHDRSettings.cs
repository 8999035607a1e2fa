/*
 * HDR settings for batch runs, adding an exposure reference and a bracketed flag, with an explicit
 * cast to the native wrapper's settings type.
 */
using System;
using Common.Infrastructure.Enums;
using MiplWrapper;

namespace Common.Core.DataModels
{
    [Serializable]
    public class BatchHDRSettings : HDRSettings
    {
        public EVReference EVReference { get; set; }

        public Boolean IsBracketed { get; set; }

        /// <summary>
        /// The cast always sets SingleImageHDR to true and Cancel to false, whatever this object
        /// holds. DeghostAmount is the numeric value of the Amount enum, and EVReference,
        /// IsBracketed and ImageNumber are not carried over.
        /// </summary>
        public static explicit operator HDRSettingWrapper(BatchHDRSettings settings)
        {
            return new HDRSettingWrapper
            {
                Alignment = settings.IsAlignment,
                Cancel = false,
                ChromaticAberrations = settings.IsChromaticAberrationRemoval,
                Deghost = settings.IsGhostReduction,
                Denoise = settings.IsDenoiseEnabled,
                DeghostAmount = (Int32)settings.Amount,
                SingleImageHDR = true
            };
        }
    }
}
