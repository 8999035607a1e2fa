using Common.Infrastructure.Enums;
using Luminar.Filters.Tabs.Content.Interfaces;

namespace Luminar.Filters.Tabs;

/// <summary>
/// A tab of the edit panel (tools, edits, masking, history), known by its button type.
/// </summary>
public interface IEditTabViewModel : ITabContent<ButtonType>
{
    string BackTitle { get; }

    void SetShouldExpandCurrentFilter();
}
