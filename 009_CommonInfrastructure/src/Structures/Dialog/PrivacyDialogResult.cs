using Common.Infrastructure.Enums.Dialogs;

namespace Common.Infrastructure.Structures.Dialog
{
    /// <summary>
    /// The answer of the privacy dialog: the two consents given and the button.
    /// </summary>
    public readonly struct PrivacyDialogResult
    {
        public PrivacyDialogResult(bool isAnalyticsAllowed, bool isPrivacyAllowed, DialogResult result)
        {
            IsAnalyticsAllowed = isAnalyticsAllowed;
            IsPrivacyAllowed = isPrivacyAllowed;
            Result = result;
        }

        public bool IsAnalyticsAllowed { get; }

        public bool IsPrivacyAllowed { get; }

        public DialogResult Result { get; }
    }
}
