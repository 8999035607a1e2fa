namespace Common.Infrastructure.Interfaces.ViewModels
{
    /// <summary>
    /// The main window's keyboard shortcuts.
    /// </summary>
    public interface IShortcutsViewModel
    {
        /// <summary>
        /// Creates the shortcut commands and binds the keys of the interface language's layout.
        /// </summary>
        void InitShortcuts();
    }
}
