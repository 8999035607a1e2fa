namespace Common.Login.Interfaces
{
    /// <summary>
    /// The overdue subscription page's calls back; it can close itself.
    /// </summary>
    public interface ISubscriptionOverdueWebClient : IEvderiaWebClient
    {
        void ClosePopup();
    }
}
