using Common.Infrastructure.Interfaces.ViewModels;

namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// Gives the keyboard shortcuts of the interface language's keyboard layout.
    /// </summary>
    public interface IShortcutsViewModelFactory
    {
        IShortcutsViewModel GetShortcutsViewModel();
    }
}
