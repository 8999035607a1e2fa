/*
 * Adds to a user collection page a typed list of its items, which each subclass supplies; the
 * constructor hands every argument on unchanged to the non-generic base, which builds the sort
 * menus.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Collections;
using Common.Settings;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models.UserTemplates;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.Base
{
    /// <summary>
    /// A user collection page over its items of type T (templates or collections).
    /// </summary>
    public abstract class BaseUserTemplatesTab<T> : BaseUserTemplatesTab
    {
        protected BaseUserTemplatesTab(UserTemplateCollectionModel model, IDispatcher dispatcher, ITemplatesTabNavigator tabNavigator,
            ITemplateNotifier templateNotifier, ICommonSettings settings)
            : base(model, dispatcher, tabNavigator, templateNotifier, settings)
        {
        }

        /// <summary>
        /// Anyone can read it, but only subclasses can replace it.
        /// </summary>
        public abstract RangeObservableCollection<T> Children { get; protected set; }
    }
}
