namespace Common.Web.Interfaces
{
    /// <summary>
    /// The windows that the web pages' view models open.
    /// </summary>
    public interface IWindowService
    {
    }
}
