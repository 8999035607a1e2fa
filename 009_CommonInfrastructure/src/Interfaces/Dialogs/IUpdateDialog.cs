using System;

namespace Common.Infrastructure.Interfaces.Dialogs
{
    /// <summary>
    /// The program's update dialog.
    /// </summary>
    public interface IUpdateDialog
    {
        /// <summary>
        /// Raised with whether the program was updated.
        /// </summary>
        event Action<bool> Updated;

        void Show(bool isAutoCheck);
    }
}
