namespace Common.Web.Interfaces
{
    /// <summary>
    /// The referral programme page's calls back.
    /// </summary>
    public interface IReferralWebClient : IWebClient
    {
    }
}
