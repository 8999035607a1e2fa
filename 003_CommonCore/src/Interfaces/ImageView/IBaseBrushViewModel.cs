using System.Windows;
using System.Windows.Input;
using Common.Infrastructure.Enums;

namespace Common.Core.Interfaces.ImageView
{
    /// <summary>
    /// Turns mouse and touch input on the image into a tool's brush strokes.
    /// </summary>
    public interface IBaseBrushViewModel
    {
        void StartBrush(ZoomModeEnum zoomMode, MouseButtonEventArgs args);

        void StopBrush(ZoomModeEnum zoomMode, MouseButtonEventArgs args);

        void MoveMouse(Point currentImagePosition, MouseEventArgs args);

        void Enter(Point currentImagePosition, MouseEventArgs args);

        void Leave(Point currentImagePosition, MouseEventArgs args);

        void HandleManipulationStarted(ManipulationStartedEventArgs args);

        void HandleManipulation(Point position, ManipulationDeltaEventArgs args);
    }
}
