namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// The start gate of a build: whether the program may run.
    /// </summary>
    public interface ICustDev
    {
        bool CanRunApp();
    }
}
