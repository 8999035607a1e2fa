namespace Luminar.Core.Interfaces.Tutorial
{
    /// <summary>
    /// Shows the tutorial's hints over the tools.
    /// </summary>
    public interface IHintExecutor
    {
    }
}
