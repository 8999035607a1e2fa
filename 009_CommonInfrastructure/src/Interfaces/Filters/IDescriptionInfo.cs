namespace Common.Infrastructure.Interfaces.Filters
{
    /// <summary>
    /// The description of a tool: a short hint and a link to its help page.
    /// </summary>
    public interface IDescriptionInfo
    {
        string Hint { get; }

        string Link { get; }
    }
}
