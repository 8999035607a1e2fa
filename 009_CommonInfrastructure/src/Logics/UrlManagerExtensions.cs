namespace Common.Infrastructure.Logics
{
    /// <summary>
    /// Lets the callers that hold the manager's instance open a page as the static OpenUrl does.
    /// </summary>
    public static class UrlManagerExtensions
    {
        public static void OpenUrl(this UrlManager urlManager, string url)
        {
            UrlManager.OpenUrl(url);
        }
    }
}
