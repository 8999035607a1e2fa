using System;
using System.Windows;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;

namespace Common.GLImageView.Models
{
    /// <summary>
    /// Passes the strokes drawn on the image view to the callbacks of the loaded control
    /// settings, with points turned from the view into image pixels.
    /// </summary>
    public class BrushModel
    {
        private readonly IRenderManager _renderManager;
        private Action<Point> _startDraw;
        private Action<Point> _drawing;
        private Action _stopDraw;
        private Action<Point> _moving;
        private bool _isDrawStarted;

        public BrushModel(IRenderManager renderManager)
        {
            _renderManager = renderManager;
        }

        public void LoadModel(IControlSettings controlSettings)
        {
            _startDraw = controlSettings.StartDraw;
            _drawing = controlSettings.Drawing;
            _stopDraw = controlSettings.StopDraw;
            _moving = controlSettings.Moving;
        }

        public void UnloadModel()
        {
            _startDraw = null;
            _drawing = null;
            _stopDraw = null;
            _moving = null;
            _isDrawStarted = false;
        }

        /// <summary>
        /// The start point is also the stroke's first drawn point.
        /// </summary>
        public void RaiseStartDraw(Point point)
        {
            var imagePoint = ConvertPoint(point);
            _isDrawStarted = true;
            _startDraw?.Invoke(imagePoint);
            _drawing?.Invoke(imagePoint);
        }

        /// <summary>
        /// Moves that arrive with no stroke in progress are ignored.
        /// </summary>
        public void RaiseDrawing(Point point)
        {
            if (_isDrawStarted)
            {
                _drawing?.Invoke(ConvertPoint(point));
            }
        }

        public void RaiseStopDraw()
        {
            _isDrawStarted = false;
            _stopDraw?.Invoke();
        }

        public void RaiseMoving(Point point)
        {
            _moving?.Invoke(ConvertPoint(point));
        }

        private Point ConvertPoint(Point point)
        {
            return _renderManager.ImageState.GetImagePoint(point);
        }
    }
}
