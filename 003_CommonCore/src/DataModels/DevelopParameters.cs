/*
 * Lens correction amounts for developing a layer, all starting at 0.0 and settable only inside
 * this assembly, with string constants naming the matching effect and its switches.
 */
using System;

namespace Common.Core.DataModels
{
    public class DevelopParameters : ICloneable
    {
        public const String MiplEffectName = "MIPLLensCorrectionEffect";
        public const String AutoLensCorrectionOn = "AutoLensCorrectionOn";
        public const String ChromaticAberrationOn = "ChromaticAberrationOn";
        public const String DefringeOn = "DefringeOn";

        public Double FixLensDistortion { get; internal set; }

        public Double RemoveChromaticAberration { get; internal set; }

        public Double Defringe { get; internal set; }

        public DevelopParameters()
        {
            FixLensDistortion = 0.0;
            RemoveChromaticAberration = 0.0;
            Defringe = 0.0;
        }

        /// <summary>
        /// The instance members are doubles only, so the memberwise clone is fully independent of
        /// the original.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
