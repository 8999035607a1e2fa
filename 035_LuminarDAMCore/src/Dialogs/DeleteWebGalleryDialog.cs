/*
 * Asks the user to confirm deleting a Space in a yes/no message box and reports whether Yes was
 * chosen.
 */
namespace Luminar.DAM.Core.Dialogs;

using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Localizer.Helpers;

public class DeleteWebGalleryDialog
{
    private readonly IDialogCreator _dialogCreator;
    /// <summary>
    /// Both texts are translated once, when the dialog object is created.
    /// </summary>
    private readonly string _areYouSureText  = "Are you sure you want to delete this Space?".Translate();
    private readonly string _thisWebPageText = "This Space will be unpublished and permanently deleted.".Translate();

    public DeleteWebGalleryDialog(IDialogCreator dialogCreator)
    {
        _dialogCreator = dialogCreator;
    }

    public bool ConfirmDeleteWebGallery()
    {
        // Any result other than Yes returns false.
        return _dialogCreator.MessageBox.Show(_areYouSureText, _thisWebPageText, CustomMessageBoxButton.YesNo) == DialogResult.Yes;
    }
}
