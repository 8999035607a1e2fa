/*
 * Mutable HDR merge options: ghost reduction and its amount, image count, aberration removal,
 * alignment, denoise and single-image mode. BatchHDRSettings extends it.
 */
using System;
using Common.Infrastructure.Enums;

namespace Common.Core.DataModels
{
    public class HDRSettings
    {
        public Boolean IsGhostReduction { get; set; }
        public Int32 ImageNumber { get; set; }
        public GhostReductionAmount Amount { get; set; }
        public Boolean IsChromaticAberrationRemoval { get; set; }
        public Boolean IsAlignment { get; set; }
        public Boolean IsDenoiseEnabled { get; set; }
        public Boolean SingleImageHDR { get; set; }
    }
}
