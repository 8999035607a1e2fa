using System.Threading.Tasks;

namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// Sign-in, sign-out, trial continuation and offline exit for the account views.
    /// </summary>
    public interface IAccountManager
    {
        bool LoginWithInitialUserData();

        Task<bool> LoginCNAsync(string email, string activationCode);

        bool Login(string jsonData);

        void InitUserData(string json);

        /// <summary>
        /// The licence an activation page hands over: refreshed for the signed-in user, else a sign-in.
        /// </summary>
        Task UpdateActivation(string userDataJson);

        Task SignOut();

        void ContinueTrial(bool canUnlockNavigation);

        void FinishPasswordChange();

        Task CloseAppIfOfflineAsync(string message);

        Task<bool> WaitForExternalLogin();

        void CancelExternalLoginWaiting();

        string GetSocToken();

        bool LoginByToken(string token, bool showLicenses);
    }
}
