namespace Common.Infrastructure.Enums
{
    public enum LayerEnabledEnum
    {
        /// <summary>
        /// Enable is 0, so a default-initialized value reads as enabled.
        /// </summary>
        Enable = 0,
        DisableInHierarchy,
        DisableByUser,

        /// <summary>
        /// The same states under the names the editor core uses: enabled, turned off by the user,
        /// or off because the layer it depends on is off.
        /// </summary>
        LayerEnabled = Enable,
        Enabled = Enable,
        Default = Enable,
        ON = Enable,
        Turned = DisableByUser,
        Disabled = DisableByUser,
        Dependent = DisableInHierarchy,

        /// <summary>
        /// The names the layers panel uses: a normal, shown layer and one the user hid.
        /// </summary>
        Normal = Enable,
        Hide = DisableByUser
    }
}
