// Stand-in for the licence and account client (Common.Web.Licensing.LicenseChecker), whose licence
// server is not to be had here. It always refuses: no user is signed in, nothing is activated, there
// is no subscription and no trial left, and a sign-in attempt fails as when the server refuses it; so
// the navigation lock it sets is never released.
using System;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;

namespace Common.Web.Licensing
{
    public class LicenseChecker : ILicenseChecker
    {
        private static readonly Lazy<LicenseChecker> _instance = new Lazy<LicenseChecker>(() => new LicenseChecker());

        public static LicenseChecker Instance => _instance.Value;

        public event Action<string> UserChanged;

        public event Action<bool> IsLiteVersionChanged;

        public event Action UserLogOut;

        public bool IsUserExist => false;

        public bool IsLiteVersion => false;

        public bool IsTrial => false;

        public bool IsMembership => false;

        public bool IsLoggedIn => false;

        public bool IsActivated => false;

        public bool IsFreemium => false;

        public bool IsSubscription => false;

        public bool IsExistProSubscription => false;

        public bool IsExistOverdueSubscription => false;

        public bool IsAIYear => false;

        public bool IsPassCJP => false;

        public bool IsNeedUpgrade => false;

        public bool IsReferral => false;

        public bool PasswordResetNeeded => false;

        /// <summary>
        /// No licence is found: the user is asked to sign in.
        /// </summary>
        public Task<LicenseTypeEnum> CheckAsync(Action onOnlineReCheckFailed)
        {
            return Task.FromResult(LicenseTypeEnum.Online);
        }

        public bool IsCacheInit()
        {
            return false;
        }

        public string GetUserId()
        {
            return null;
        }

        public string GetUserToken()
        {
            return null;
        }

        public string GetUserName()
        {
            return string.Empty;
        }

        public string GetUserEmail()
        {
            return string.Empty;
        }

        public string GetUserAvatar()
        {
            return string.Empty;
        }

        public string GetLicenseInfo()
        {
            return string.Empty;
        }

        public bool GetIsEcosystemAvailable()
        {
            return false;
        }

        public bool TryLogin(string jsonData)
        {
            Log.Info("Licence: the licence server can't be reached; sign-in refused");
            return false;
        }

        public Task<bool> TryLoginCNAsync(string email, string activationCode)
        {
            return Task.FromResult(TryLogin(null));
        }

        public Task<bool> TryLogOutAsync()
        {
            return Task.FromResult(false);
        }

        public void RaiseUserNameChanged()
        {
            UserChanged?.Invoke(GetUserName());
        }

        /// <summary>
        /// Holds the program at its licence screens until the licence lets it be used (activated, a
        /// trial, an overdue subscription's grace), which with this stand-in it never does.
        /// </summary>
        public void LockNavigation()
        {
            NavigationManager.Instance.LockByLicense(() => IsActivated || IsTrial || IsExistOverdueSubscription);
        }

        /// <summary>
        /// Releases the hold only when the licence lets the program be used; here it stays.
        /// </summary>
        public void UnlockNavigation()
        {
            NavigationManager.Instance.UnLockByLicense();
        }

        public Task OnFirstTrialAsync()
        {
            return Task.CompletedTask;
        }

        public Task UpdateUserExtensionsLicenseDataAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The activation page's answer: the server is not here, so nothing is activated.
        /// </summary>
        public void OnActivationResult(string userDataJson)
        {
            TryLogin(userDataJson);
        }

        public Task OnActivationResultAsync(string userDataJson)
        {
            OnActivationResult(userDataJson);
            return Task.CompletedTask;
        }
    }
}
