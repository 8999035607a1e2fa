namespace Common.Core.Interfaces.ImageView
{
    /// <summary>
    /// Which of the edited image, the original and the splitter an image view shows.
    /// </summary>
    public interface ICompareVisibilityViewModel
    {
        void LoadControlSettings(IControlSettings controlSettings);

        void ResetControlSettings();
    }
}
