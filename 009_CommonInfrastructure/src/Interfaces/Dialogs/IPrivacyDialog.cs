using Common.Infrastructure.Structures.Dialog;

namespace Common.Infrastructure.Interfaces.Dialogs
{
    /// <summary>
    /// Asks the user to allow data collection and to agree to the privacy policy and terms of use.
    /// </summary>
    public interface IPrivacyDialog
    {
        PrivacyDialogResult ShowDialog();
    }
}
