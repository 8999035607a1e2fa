namespace Common.Infrastructure.Enums
{
    public enum ZoomModeEnum
    {
        /// <summary>
        /// Default 0 is Fit.
        /// </summary>
        Fit = 0,
        Zoom100 = 1
    }
}
