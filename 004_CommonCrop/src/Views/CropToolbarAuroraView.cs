namespace Common.Crop.Views
{
    /// <summary>
    /// The crop toolbar of the Lumriver program; it shows the same toolbar.
    /// </summary>
    public class CropToolbarAuroraView : CropToolbarLuminarView
    {
    }
}
