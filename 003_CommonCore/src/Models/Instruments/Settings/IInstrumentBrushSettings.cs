using System;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using MiplWrapper;

namespace Common.Core.Models.Instruments.Settings
{
    /// <summary>
    /// The settings of the brush that paints a tool's mask: whether it adds or subtracts, and
    /// whether the mask is shown.
    /// </summary>
    public interface IInstrumentBrushSettings
    {
        event Action<BrushModeEnum> BrushModeChanged;

        BrushModeEnum SelectedBrushMode { get; }

        bool IsMaskVisible { get; set; }

        /// <summary>
        /// The kind of mask that the masking panel's open tab makes.
        /// </summary>
        MaskingType MaskingButtonType { get; set; }

        void SetBrushMode(BrushModeEnum brushMode);

        /// <summary>
        /// How the background removal's brush refines its mask; None while it does not.
        /// </summary>
        RefinementMode RefinementMode { get; }

        void SetRefinementMode(RefinementMode refinementMode);
    }
}
