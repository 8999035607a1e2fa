using System.Diagnostics;

namespace Common.Infrastructure.Logics
{
    /// <summary>
    /// Opens web pages in the user's default browser.
    /// </summary>
    public static class UrlManager
    {
        public static void OpenUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
