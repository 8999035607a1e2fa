/*
 * Holds the current Tools and Filters tab and raises events for tab changes, navigation and the
 * Edits tab loading; the same object serves as both reporter and notifier.
 */
using System;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Models;

namespace Luminar5.UI.ViewModels.RightPanel.Tabs
{
    /// <summary>
    /// "Tools and Filters" tab state reporter.
    /// </summary>
    internal class ToolsFiltersTabStateReporter : IToolsFiltersTabStateReporter, IToolsFiltersTabStateNotifier
    {
        private ButtonType _type;
        /// <inheritdoc />
        public event Action? TabChanged;
        /// <inheritdoc />
        public event Action<ButtonType>? TabNavigated;
        /// <inheritdoc />
        public event Action? EditsTabLoaded;
        /// <inheritdoc />
        public ButtonType CurrentTab => _type;
        /// <inheritdoc />
        public void RaiseTabChanged()
        {
            TabChanged?.Invoke();
        }
        /// <inheritdoc />
        public void RaiseTabNavigated(ButtonType type)
        {
            // Handlers run before _type is updated, so reading CurrentTab inside a TabNavigated
            // handler returns the previous tab, or the default ButtonType before any navigation.
            TabNavigated?.Invoke(type);
            _type = type;
        }
        /// <inheritdoc />
        public void RaiseEditsTabLoaded()
        {
            EditsTabLoaded?.Invoke();
        }
    }
}
