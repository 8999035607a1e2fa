using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators.Base;

namespace Common.Core.Models.Navgation.Base
{
    /// <summary>
    /// Base for the tool commands that open an editing mode.
    /// </summary>
    public abstract class NavigateToModeModelBase : CommandMediator
    {
        protected void Navigate(NavigationToViewEnum module)
        {
            NavigationManager.Instance.NavigateToModule(module);
        }

        /// <summary>
        /// A mode can be opened unless it is already the one shown.
        /// </summary>
        protected bool CanNavigateToModule(NavigationToViewEnum module)
        {
            return !NavigationManager.Instance.IsCurrentModule(module);
        }
    }
}
