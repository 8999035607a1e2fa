namespace Common.Infrastructure.Enums.Dialogs
{
    /// <summary>
    /// The buttons a message box shows. Callers spell some sets two ways; both names are one value.
    /// </summary>
    public enum CustomMessageBoxButton
    {
        None,
        OK,
        Ok = OK,
        OkButton = OK,
        OKCancel,
        OkCancel = OKCancel,
        YesNo,
        YesNoButton = YesNo,
        YesNoCancel,
        Cancel
    }
}
