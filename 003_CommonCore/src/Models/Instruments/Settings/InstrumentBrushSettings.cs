using System;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using MiplWrapper;

namespace Common.Core.Models.Instruments.Settings
{
    /// <summary>
    /// A tool's mask brush settings. The brush starts in draw mode with the mask hidden.
    /// </summary>
    public class InstrumentBrushSettings : IInstrumentBrushSettings
    {
        /// <summary>
        /// Raised only when the mode really changes.
        /// </summary>
        public event Action<BrushModeEnum> BrushModeChanged;

        public BrushModeEnum SelectedBrushMode { get; private set; } = BrushModeEnum.Draw;

        public bool IsMaskVisible { get; set; }

        public MaskingType MaskingButtonType { get; set; }

        public void SetBrushMode(BrushModeEnum brushMode)
        {
            if (SelectedBrushMode != brushMode)
            {
                SelectedBrushMode = brushMode;
                BrushModeChanged?.Invoke(brushMode);
            }
        }

        public RefinementMode RefinementMode { get; private set; }

        public void SetRefinementMode(RefinementMode refinementMode)
        {
            RefinementMode = refinementMode;
        }
    }
}
