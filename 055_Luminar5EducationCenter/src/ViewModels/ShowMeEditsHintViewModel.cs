/*
 * A hint view model for the show-me-edits marker, placed relative to the bottom center of the
 * rendered image rather than a stored pixel position. It recalculates its position whenever the
 * hint's size changes, and stays hidden until both width and height are non-zero.
 */
using System.Windows;
using Common.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Luminar5.EducationCenter.Models;

namespace Luminar5.EducationCenter.ViewModels
{
    public class ShowMeEditsHintViewModel : HintViewModel
    {
        #region Constructor

        public ShowMeEditsHintViewModel(Hint hint, IElementStep elementStep, IRenderManager renderManager) : base(hint, elementStep, renderManager, true)
        {
            _renderManager = renderManager;
        }

        #endregion

        #region IHintViewModel implementation
        public override void CalculatePosition()
        {
            var imageState = _renderManager.ImageStorage?.ImageState;
            Point hintPosition = GetCurrentHintPositionInPixel(_renderManager.ImageStorage);
            // Unlike the base class there are no default sizes, so a hint whose size is still zero
            // stays hidden.
            if (imageState != null && !IsExecuted && HintWidth != 0.0 && HintHeight != 0.0 && imageState.IsPixelPointInImage(hintPosition))
            {
                Point pos = imageState.GetGridPointFromPixel(hintPosition, HintWidth, HintHeight);
                // Centers the marker horizontally on the point and lifts it by twice its height.
                // With width 200 and height 40, left is X minus 100 and top is Y minus 80.
                PositionLeft = pos.X - HintWidth / 2;
                PositionTop = pos.Y - HintHeight * 2;
                IsVisible = true;
            }
            else
                IsVisible = false;
        }
        #endregion

        protected override void HintSizeChangedCommandExecute()
        {
            CalculatePosition();
        }

        #region private methods
        private Point GetCurrentHintPositionInPixel(IImageStorage imageStorage)
        {
            if (imageStorage?.ImageInfo != null && imageStorage.ImageState?.ImageStateInfo != null)
            {
                var renderedImageSize = imageStorage.ImageState.ImageStateInfo.ImagePixelSize;
                // The point is half the rendered width and the full rendered height; without image
                // info or state it is (0, 0).
                return new Point(renderedImageSize.Width / 2, renderedImageSize.Height);
            }

            return new Point();
        }
        #endregion

        private readonly IRenderManager _renderManager;
    }
}
