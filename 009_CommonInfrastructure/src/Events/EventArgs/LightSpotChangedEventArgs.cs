namespace Common.Infrastructure.Events.EventArgs
{
    /// <summary>
    /// The light of the studio light tool that changed: its number, and whether it is on.
    /// </summary>
    public class LightSpotChangedEventArgs : System.EventArgs
    {
        public LightSpotChangedEventArgs(int index, bool isVisible)
        {
            Index = index;
            IsVisible = isVisible;
        }

        public int Index { get; }

        public bool IsVisible { get; }
    }
}
