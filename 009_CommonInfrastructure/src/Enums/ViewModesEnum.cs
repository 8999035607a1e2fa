namespace Common.Infrastructure.Enums
{
    public enum ViewModesEnum
    {
        /// <summary>
        /// Default 0 is Gallery.
        /// </summary>
        Gallery = 0,
        SingleImage = 1,
        List,
        ImageView,
        /// <summary>
        /// The catalogue's library panel.
        /// </summary>
        MyLibrary,
    }
}
