namespace Common.Login.Interfaces
{
    /// <summary>
    /// The activation page's calls back: going on with the trial, signing out and the licence it
    /// hands over.
    /// </summary>
    public interface IActivationWebClient : IEvderiaWebClient
    {
        void ContinueTrial(string param);

        void SignOut();

        void UpdateLicense(string userDataJson);
    }
}
