namespace Common.Core.Interfaces.ImageView
{
    /// <summary>
    /// The image view the tools draw over, with the view model that takes their settings.
    /// </summary>
    public interface IImageView
    {
        IImageViewModel ViewModel { get; }

        /// <summary>
        /// Raises the event on the view, as an element does (a tool hands on the wheel this way).
        /// </summary>
        void RaiseEvent(System.Windows.RoutedEventArgs e);
    }
}
