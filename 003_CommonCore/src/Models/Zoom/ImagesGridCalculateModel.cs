/*
 * Computes grid sizes for an image from a parent size, the DPI scale and the image's pixel size
 * held in the shared ImageStateInfo. Parent sizes are multiplied by DpiScale before margins are
 * taken off and image extents are compared with them.
 */
using Common.Core.Models.Image;
using System;
using System.Windows;


namespace Common.Core.Models.Zoom
{
    public class ImagesGridCalculateModel
    {
        ImageStateInfo _imageStateInfo;

        const double _fitToScreenHorizontalMargin = 0;
        /// <summary>
        /// Subtracted twice from the scaled height, so a scaled height of 1200 leaves 1120.
        /// </summary>
        const double _fitToScreenVerticalMargin = 40;

        const double _partImageHorizontalMargin = 0;
        const double _partImageVerticalMargin = 0;

        
        public ImagesGridCalculateModel(ImageStateInfo imageStateInfo)
        {
            _imageStateInfo = imageStateInfo;
        }

        /// <summary>
        /// The result stays in scaled units and is not divided back by DpiScale, so a parent of
        /// 1000×800 at 1.5 gives 1500×1120. Size.Empty has negative-infinity sides rather than 0×0.
        /// </summary>
        public Size GetFitToScreenGridSize(Size parentGridSize)
        {
            // Only the case where both sides are zero returns Empty; the height is never
            // allowed below zero.
            if (parentGridSize.Width == 0 && parentGridSize.Height == 0)
            {
                return Size.Empty;
            }
            var gridWidth = parentGridSize.Width * _imageStateInfo.DpiScale - _fitToScreenHorizontalMargin;
            var gridHeight = Math.Max(0, parentGridSize.Height * _imageStateInfo.DpiScale - 2 * _fitToScreenVerticalMargin);
            
            return new Size(gridWidth, gridHeight);
        }

        /// <summary>
        /// If the scaled image fits the width, or fits the height less twice the vertical margin,
        /// each side shrinks to the image's extent where that is smaller; otherwise the full grid
        /// is kept. Example: parent 1000×800 at DpiScale 1.5 with a 2000×1000 image at scale 0.5
        /// gives 1000×500, then 666.67×333.33 after RoundSide.
        /// </summary>
        public Size CalculateImageGrid(Size parentGrid, double scale)
        {
            if (parentGrid.Width == 0 || parentGrid.Height == 0)
            {
                return new Size(0, 0);
            }

            var gridWidth = parentGrid.Width * _imageStateInfo.DpiScale - _partImageHorizontalMargin;
            var gridHeight = parentGrid.Height * _imageStateInfo.DpiScale - _partImageVerticalMargin;

            if (scale * _imageStateInfo.ImagePixelSize.Width <= parentGrid.Width * _imageStateInfo.DpiScale - _partImageHorizontalMargin
                || scale * _imageStateInfo.ImagePixelSize.Height <= parentGrid.Height * _imageStateInfo.DpiScale - 2 * _fitToScreenVerticalMargin)
            {
                if (scale * _imageStateInfo.ImagePixelSize.Width < gridWidth)
                {
                    gridWidth = scale * _imageStateInfo.ImagePixelSize.Width;
                }
                if (scale * _imageStateInfo.ImagePixelSize.Height < gridHeight)
                {
                    gridHeight = scale * _imageStateInfo.ImagePixelSize.Height;
                }
            }
           
            return new Size(RoundSide(gridWidth / _imageStateInfo.DpiScale), RoundSide(gridHeight / _imageStateInfo.DpiScale));
        }

        /// <summary>
        /// Snaps a length to whole device pixels: 666.9 at 1.5 becomes round(1000.35) = 1000, which
        /// scales back to 666.67.
        /// </summary>
        private double RoundSide(double wpfPoints)
        {
            var dpiScale = _imageStateInfo.DpiScale;
            var inversedDpi = 1 / dpiScale;
            //after scale calc
            wpfPoints = Math.Round(wpfPoints * dpiScale);

            //rescale back
            wpfPoints = wpfPoints * inversedDpi;
            return wpfPoints;
        }

    }
}
