// Stand-in for the cloud service client (Common.Web.Cloud), whose server is not to be had here.

namespace Common.Web.Cloud.DataModels
{
    /// <summary>
    /// The user as the portfolio service knows them.
    /// </summary>
    public class PortfolioUser
    {
    }
}
