namespace Luminar.Filters.DataModels.PanelItems
{
    /// <summary>
    /// A group's header in the tools panel's layout.
    /// </summary>
    public interface IGroupInfo
    {
        string Identifier { get; }

        string Type { get; }

        string Hint { get; }

        string StartGradientColor { get; }

        string EndGradientColor { get; }
    }
}
