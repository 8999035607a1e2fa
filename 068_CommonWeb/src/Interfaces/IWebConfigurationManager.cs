namespace Common.Web.Interfaces
{
    /// <summary>
    /// The configuration of the program's web services.
    /// </summary>
    public interface IWebConfigurationManager
    {
    }
}
