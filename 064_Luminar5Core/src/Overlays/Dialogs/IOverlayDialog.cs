/*
 * Overlay dialogs: DeleteDialog returns the user's answer, and the other reports a failed removal.
 */
namespace Luminar5.Core.Overlays.Dialogs;

public interface IOverlayDialog
{
    bool DeleteDialog(string overlayName);

    void SomethingWentWrongRemoveDialog();
}
