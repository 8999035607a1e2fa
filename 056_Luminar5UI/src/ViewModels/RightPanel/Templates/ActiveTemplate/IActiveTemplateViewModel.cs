using Luminar5.Core.Templates.Navigation;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.ActiveTemplate
{
    /// <summary>
    /// The side-panel card of the selected template, refreshed while its panel is shown.
    /// </summary>
    public interface IActiveTemplateViewModel : INavigationItem
    {
    }
}
