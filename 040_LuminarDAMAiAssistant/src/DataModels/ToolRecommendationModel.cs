using Common.Infrastructure.Enums;

namespace Luminar.DAM.AiAssistant.DataModels;

/// <summary>
/// A tool that an assistant answer links to: the filter it opens, its shown name, the reason
/// given, and the view the link navigates to.
/// </summary>
public class ToolRecommendationModel
{
    public FilterType FilterType { get; set; }
    public string FilterName { get; set; }
    public string Message { get; set; }
    public string Action { get; set; }
    public NavigationToViewEnum NavigationType { get; set; }
}
