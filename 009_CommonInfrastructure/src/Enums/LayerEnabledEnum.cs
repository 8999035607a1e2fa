namespace Common.Infrastructure.Enums
{
    public enum LayerEnabledEnum
    {
        /// <summary>
        /// Enable is 0, so a default-initialized value reads as enabled.
        /// </summary>
        Enable = 0,
        DisableInHierarchy,
        DisableByUser
    }
}
