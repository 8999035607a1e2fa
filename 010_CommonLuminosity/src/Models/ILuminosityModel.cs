using Common.Core.Interfaces;
using Common.Core.Interfaces.Brush;
using Common.ImageProcessing.Primitives;
using System;

namespace Common.Luminosity.Models
{
    /// <summary>
    /// Luminosity model interface
    /// </summary>
    public interface ILuminosityModel : IBrushModel, INavigateAwareExtended
    {
        /// <summary>
        /// Changed
        /// </summary>
        event Action<LuminositySettings> Changed;
        
        /// <summary>
        /// Reset enabled changed
        /// </summary>
        event Action<bool> ResetEnabledChanged;

        /// <summary>
        /// Begin masking
        /// </summary>
        void BeginMasking();
   
        /// <summary>
        /// Apply mask
        /// </summary>
        /// <param name="settings">Settings</param>
        /// <param name="preview">Preview mode only</param>
        void ApplyMask(LuminositySettings settings, bool preview = false);

        /// <summary>
        /// Reset mask
        /// </summary>
        void ResetMask();

        /// <summary>
        /// Calculate luminosity settings
        /// </summary>
        /// <param name="point">Point</param>
        void CalculateLuminositySettings(IntPoint point);

        /// <summary>
        /// Prepare for edit mask
        /// </summary>
        void PrepareForEditMask();

    }
}
