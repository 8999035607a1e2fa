using System.Threading.Tasks;

namespace Common.Web.Interfaces
{
    /// <summary>
    /// The signed-in account's token for the web pages the program shows, and the page addresses
    /// that carry it.
    /// </summary>
    public interface IWebViewTokenProvider
    {
        Task<string> GetTokenAsync();

        Task<string> RefreshTokenAsync();

        string GetPersonalizedUrl(string url, string token);
    }
}
