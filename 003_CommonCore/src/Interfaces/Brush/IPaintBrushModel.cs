using System;
using Common.Infrastructure.Enums.Cursors;
using MiplWrapper;

namespace Common.Core.Interfaces.Brush
{
    /// <summary>
    /// The mask brush: whether it adds to the mask or subtracts from it, and the mask it shows.
    /// </summary>
    public interface IPaintBrushModel : IBrushModel
    {
        /// <summary>
        /// Raised with the new mode and whether the cursor is to follow it.
        /// </summary>
        event Action<BrushModeEnum, bool> BrushModeChanged;

        BrushModeEnum SelectedBrushMode { get; }

        void SetBrushMode(BrushModeEnum brushMode);

        /// <summary>
        /// Switches between adding and subtracting.
        /// </summary>
        void ChangeBrushMode();

        bool CanChangeBrushModeAndSoftness();

        void StartReceiveMask();

        HotspotType GetCurrentCursorHotspot();
    }
}
