using MiplWrapper;

namespace Common.Core.DataModels
{
    /// <summary>
    /// How far the document's image has loaded: valid once the engine has it whole. The state can
    /// carry the information of the image it describes.
    /// </summary>
    public class ImageLoadState
    {
        /// <summary>
        /// The state of an image the engine holds whole.
        /// </summary>
        public ImageLoadState()
            : this(true)
        {
        }

        private ImageLoadState(bool isValidInitialState)
        {
            IsValidInitialState = isValidInitialState;
        }

        /// <summary>
        /// A state of an image that failed or has not loaded; each use gets its own.
        /// </summary>
        public static ImageLoadState Error => new ImageLoadState(false);

        public bool IsValidInitialState { get; }

        public ImageInfo ImageInfo { get; set; }

        public static explicit operator ImageLoadState(MiplImageLoadStateEnum state)
        {
            return new ImageLoadState(state == MiplImageLoadStateEnum.Loaded);
        }
    }
}
