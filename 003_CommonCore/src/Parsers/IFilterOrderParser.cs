namespace Common.Core.Parsers
{
    /// <summary>
    /// Reads the order in which the tools are applied.
    /// </summary>
    public interface IFilterOrderParser
    {
    }
}
