namespace Common.Web.Interfaces
{
    /// <summary>
    /// The membership page's calls back; it can ask for a fresh account token.
    /// </summary>
    public interface IMembershipWebClient : IMedusaTokenRefreshClient
    {
    }
}
