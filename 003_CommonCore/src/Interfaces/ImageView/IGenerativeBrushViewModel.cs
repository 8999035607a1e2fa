namespace Common.Core.Interfaces.ImageView
{
    /// <summary>
    /// The generative tools' brush over the image; it follows the shown tool's control settings.
    /// </summary>
    public interface IGenerativeBrushViewModel : IBaseBrushViewModel
    {
        void LoadControlSettings(IControlSettings controlSettings);

        void ResetControlSettings();
    }
}
