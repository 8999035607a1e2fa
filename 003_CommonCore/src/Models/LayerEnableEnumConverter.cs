using Common.Infrastructure.Enums;

namespace Common.Core.Models
{
    /// <summary>
    /// Turns a layer's enabled state into the engine's on and off and back.
    /// </summary>
    public static class LayerEnableEnumConverter
    {
        /// <summary>
        /// Only an enabled layer is on.
        /// </summary>
        public static bool ConvertToBool(LayerEnabledEnum layerEnabled)
        {
            return layerEnabled == LayerEnabledEnum.Enabled;
        }

        /// <summary>
        /// The state after the user switches the layer: a layer that is on, or off because it
        /// lies above the current one, is turned off; a turned-off layer comes back on, or waits
        /// as dependent when it lies above the current layer.
        /// </summary>
        public static LayerEnabledEnum ChangeEnabledConvert(LayerEnabledEnum layerEnabled, bool isAboveCurrentLayer)
        {
            if (layerEnabled != LayerEnabledEnum.Turned)
            {
                return LayerEnabledEnum.Turned;
            }

            return isAboveCurrentLayer ? LayerEnabledEnum.Dependent : LayerEnabledEnum.Default;
        }
    }
}
