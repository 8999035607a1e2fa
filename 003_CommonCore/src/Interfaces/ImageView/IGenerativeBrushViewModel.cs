using System.Windows.Input;
using Common.Infrastructure.Enums;

namespace Common.Core.Interfaces.ImageView
{
    /// <summary>
    /// The generative tools' brush over the image; it follows the shown tool's control settings.
    /// </summary>
    public interface IGenerativeBrushViewModel : IBaseBrushViewModel
    {
        void LoadControlSettings(IControlSettings controlSettings);

        void ResetControlSettings();

        /// <summary>
        /// A touch stroke ends.
        /// </summary>
        void StopBrush(ZoomModeEnum zoomMode, ManipulationCompletedEventArgs args);
    }
}
