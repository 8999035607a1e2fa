namespace Common.Infrastructure.Enums
{
    public enum ZoomModeEnum
    {
        /// <summary>
        /// Default 0 is Fit.
        /// </summary>
        Fit = 0,
        Zoom100 = 1,

        /// <summary>
        /// The same modes under the names the editor core uses.
        /// </summary>
        FitToScreen = Fit,
        Original = Zoom100,
        ZoomedToScreen = Zoom100,

        /// <summary>
        /// A mode of its own, with no default scale: a tool that starts in it keeps the scale the
        /// image has.
        /// </summary>
        Drop = 2,

        /// <summary>
        /// Fit under the name the orientation tool uses.
        /// </summary>
        Fit2Screen = Fit,

        /// <summary>
        /// Fit under the name the mask tools use.
        /// </summary>
        FitWindow = Fit,

        /// <summary>
        /// The generative view's modes: fit under its name, and a scale the user scrolled to.
        /// </summary>
        FitPage = Fit,
        Scroll = 3,

        // The panorama's names: Zoom is the fitted view, where a click zooms in; Move the zoomed one, which is panned.
        Zoom = Fit,
        Move = Scroll
    }
}
