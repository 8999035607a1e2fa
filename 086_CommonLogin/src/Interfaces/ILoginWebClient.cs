namespace Common.Login.Interfaces
{
    /// <summary>
    /// The sign-in pages' calls back: the user data they hand over, a changed password and going on
    /// with the trial.
    /// </summary>
    public interface ILoginWebClient : IEvderiaWebClient
    {
        void GetUserData(string param);

        void InitUserData(string param);

        void CheckEmail(string param);

        void ContinueTrial(string param);
    }
}
