namespace Common.Infrastructure.Enums
{
    public enum NavigationToViewEnum
    {
        /// <summary>
        /// None is 0, so an uninitialized value navigates nowhere.
        /// </summary>
        None = 0,
        Tutorial,
        Login,
        LoadImage,

        /// <summary>
        /// Implicit numbering runs on across groups; inserting a member shifts every later value.
        /// </summary>
        Move,
        Brush,
        GradientMask,
        RadialMask,
        Transform,
        Clone,
        Erase,
        Denoise,
        Crop,
        LuminosityMask,
        HDRSelectDialog,
        DodgeBurn,
        SunRays,

        SetOrientation,
        Gallery,
        Picker,
        Preview,
        PlaceCenter
    }
}
