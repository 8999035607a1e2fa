namespace Common.Web.Interfaces
{
    /// <summary>
    /// The web pages (portfolio) site's calls back.
    /// </summary>
    public interface IWebPagesWebClient : IWebClient
    {
    }
}
