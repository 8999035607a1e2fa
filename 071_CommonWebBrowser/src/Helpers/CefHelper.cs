using System.Threading.Tasks;

namespace Common.WebBrowser.Helpers
{
    /// <summary>
    /// The embedded browser's cookies. The browser of this build is a stand-in that shows nothing
    /// and keeps no cookies (stubs/CefSharp), so there is nothing to delete.
    /// </summary>
    public class CefHelper : ICefHelper
    {
        public Task DeleteAllExceptEvderiaCookiesAsync()
        {
            return Task.CompletedTask;
        }

        public void DeleteAllCookies()
        {
        }
    }
}
