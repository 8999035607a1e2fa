namespace Common.Infrastructure.Interfaces.Instruments
{
    /// <summary>
    /// A tool panel that can be collapsed and expanded.
    /// </summary>
    public interface ICollapsible
    {
    }
}
