namespace Common.Core.Interfaces.ImageView
{
    /// <summary>
    /// The zoom and pan part of an image view.
    /// </summary>
    public interface IZoomImageViewModel
    {
        void LoadControlSettings(IControlSettings controlSettings);

        void ResetControlSettings();

        /// <summary>
        /// Sends the current zoom mode, scale and position to the view again.
        /// </summary>
        void SetCurrentValues();
    }
}
