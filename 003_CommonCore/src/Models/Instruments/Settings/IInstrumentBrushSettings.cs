using System;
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

        void SetBrushMode(BrushModeEnum brushMode);
    }
}
