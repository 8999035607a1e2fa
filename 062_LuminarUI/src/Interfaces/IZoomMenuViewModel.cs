/*
 * Zoom menu contract: display text and tooltip, Execute and CanExecute pairs for zoom, zoom out
 * and zoom in, and a view-type change handler with no CanExecute check.
 */
using Luminar;
using Luminar.UI.Presenter;

namespace Luminar.UI.Interfaces
{
    public interface IZoomMenuViewModel
    {
        string ZoomValueStr { get; }
        string ToolTipText { get; }

        void ZoomCommandExecute();
        bool ZoomCommandCanExecute();

        void ZoomOutCommandExecute();
        bool ZoomOutCommandCanExecute();

        void ZoomInCommandExecute();
        bool ZoomInCommandCanExecute();

        void ViewTypeChangedCommandExecute();
    }
}
