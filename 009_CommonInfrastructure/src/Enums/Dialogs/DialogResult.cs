using System;

namespace Common.Infrastructure.Enums.Dialogs
{
    /// <summary>
    /// What the user answered in a message box. A flag set: the checkbox state comes with the
    /// pressed button.
    /// </summary>
    [Flags]
    public enum DialogResult
    {
        None = 0,
        OK = 1,
        Ok = OK,
        Yes = 2,
        No = 4,
        Cancel = 8,
        Apply = 16,
        CheckboxChecked = 32
    }
}
