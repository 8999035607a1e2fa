/*
 * Chooses the cursor for the generative image view. Panning takes priority with the move cursor;
 * with no image loaded the arrow is used; otherwise the mode cursor set by the panel is returned,
 * falling back to the arrow.
 */
using Common.GLImageView.Cursors;
using Common.Infrastructure.Interfaces.Cursors;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Generative
{
    /// <summary>
    /// Changes cursor by given conditions
    /// </summary>
    public class GenerativeCursorProvider : ICursorProvider
    {
        #region Fields

        private readonly GenerativeZoomImageViewModel _zoomImageViewModel;

        private readonly IDynamicCursor _moveCursor;

        private readonly IDynamicCursor _arrowCursor;

        /// <summary>
        /// Null until SetCurrentModeCursor is called, which is why the arrow fallback is needed.
        /// </summary>
        private IDynamicCursor _currentModeCursor;

        #endregion

        #region ctor

        public GenerativeCursorProvider(GenerativeZoomImageViewModel panoramaZoomImageViewModel)
        {
            _zoomImageViewModel = panoramaZoomImageViewModel;

            _moveCursor = new MoveDynamicCursor();
            _arrowCursor = new ArrowCursor();
        }

        #endregion

        #region ICursorProvider

        public void SetCurrentModeCursor(IDynamicCursor cursor)
        {
            _currentModeCursor = cursor;
        }

        public IDynamicCursor GetCurrentCursor()
        {
            // Checked before the loaded state, so the move cursor wins whenever the zoom view
            // allows panning.
            if (CanMoveImage())
                return _moveCursor;

            if (!IsImageLoaded())
                return _arrowCursor;

            return _currentModeCursor ?? _arrowCursor;
        }
      
        #endregion

        #region Support methods

        private bool CanMoveImage()
        {
            return _zoomImageViewModel.IsCanMove;
        }

        private bool IsImageLoaded()
        {
            return _zoomImageViewModel.IsImageLoaded;
        }

        #endregion
    }
}
