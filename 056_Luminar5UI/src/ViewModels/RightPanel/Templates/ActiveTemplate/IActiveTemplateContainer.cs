using Luminar5.Core.Templates.Navigation;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.ActiveTemplate
{
    /// <summary>
    /// Defines container with <see cref="IActiveTemplateViewModel"/>.
    /// </summary>
    public interface IActiveTemplateContainer : INavigationItem
    {
        /// <summary>
        /// The instance of <see cref="IActiveTemplateViewModel"/>.
        /// </summary>
        IActiveTemplateViewModel ActiveTemplateViewModel { get; }
    }
}
