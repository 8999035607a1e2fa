using Common.Web.Interfaces;

namespace Common.Web.Helpers
{
    /// <summary>
    /// The configuration of the program's web services.
    /// </summary>
    public class WebConfigurationManager : IWebConfigurationManager
    {
    }
}
