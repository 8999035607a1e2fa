using System.Threading.Tasks;

namespace Common.WebBrowser.Helpers
{
    /// <summary>
    /// The embedded browser's cookies, cleared when the user signs out.
    /// </summary>
    public interface ICefHelper
    {
        Task DeleteAllExceptEvderiaCookiesAsync();

        void DeleteAllCookies();
    }
}
