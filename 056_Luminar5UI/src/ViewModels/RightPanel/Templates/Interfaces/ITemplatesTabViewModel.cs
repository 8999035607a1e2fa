/*
 * Tab content keyed by templates button type, adding a title for display.
 */
using Luminar.Filters.Tabs.Content.Interfaces;
using Luminar5.UI.ViewModels.RightPanel.Templates.Buttons;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces
{
    public interface ITemplatesTabViewModel : ITabContent<TemplatesButtonType>
    {
        string Title { get; }
    }
}
