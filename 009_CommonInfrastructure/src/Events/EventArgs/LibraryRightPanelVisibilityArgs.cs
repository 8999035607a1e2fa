namespace Common.Infrastructure.Events.EventArgs
{
    /// <summary>
    /// Whether the library's right panel is shown, and whether the change is animated.
    /// </summary>
    public class LibraryRightPanelVisibilityArgs
    {
        public LibraryRightPanelVisibilityArgs(bool isVisible, bool isAnimated)
        {
            IsVisible = isVisible;
            IsAnimated = isAnimated;
        }

        public bool IsVisible { get; }

        public bool IsAnimated { get; }
    }
}
