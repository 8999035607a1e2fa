namespace Common.Web.Interfaces
{
    /// <summary>
    /// The education page's calls back; it can ask for a fresh account token.
    /// </summary>
    public interface IEducationWebClient : IMedusaTokenRefreshClient
    {
    }
}
