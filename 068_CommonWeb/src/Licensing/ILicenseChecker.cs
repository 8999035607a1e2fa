using System;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;

namespace Common.Web.Licensing
{
    /// <summary>
    /// The account and licence of the signed-in user.
    /// </summary>
    public interface ILicenseChecker
    {
        /// <summary>
        /// Raised with the new user's name; an empty name when no one is signed in.
        /// </summary>
        event Action<string> UserChanged;

        /// <summary>
        /// Raised with whether the licence is now the lite one.
        /// </summary>
        event Action<bool> IsLiteVersionChanged;

        /// <summary>
        /// The user signed out.
        /// </summary>
        event Action UserLogOut;

        /// <summary>
        /// Whether a user is signed in.
        /// </summary>
        bool IsUserExist { get; }

        /// <summary>
        /// Whether the licence is the lite one.
        /// </summary>
        bool IsLiteVersion { get; }

        /// <summary>
        /// Whether the licence is a trial.
        /// </summary>
        bool IsTrial { get; }

        /// <summary>
        /// The id of the user signed in; null when none is.
        /// </summary>
        string GetUserId();

        /// <summary>
        /// Whether the user's licence takes in the cloud and phone (the ecosystem).
        /// </summary>
        bool GetIsEcosystemAvailable();

        /// <summary>
        /// The signed-in user's token for the maker's web services.
        /// </summary>
        string GetUserToken();

        /// <summary>
        /// Whether the signed-in user's licence includes the membership's packs.
        /// </summary>
        bool IsMembership { get; }

        /// <summary>
        /// Checks the licence (online where it can) and tells its state; the callback is called when
        /// an online re-check fails.
        /// </summary>
        Task<LicenseTypeEnum> CheckAsync(Action onOnlineReCheckFailed);

        /// <summary>
        /// Whether a licence cache from an earlier check is there.
        /// </summary>
        bool IsCacheInit();

        bool IsLoggedIn { get; }

        bool IsActivated { get; }

        bool IsFreemium { get; }

        bool IsSubscription { get; }

        bool IsExistProSubscription { get; }

        bool IsExistOverdueSubscription { get; }

        bool IsAIYear { get; }

        bool IsPassCJP { get; }

        bool IsNeedUpgrade { get; }

        bool IsReferral { get; }

        /// <summary>
        /// Whether the signed-in user must change the password first.
        /// </summary>
        bool PasswordResetNeeded { get; }

        string GetUserName();

        string GetUserEmail();

        /// <summary>
        /// The path of the user's avatar image; empty when there is none.
        /// </summary>
        string GetUserAvatar();

        /// <summary>
        /// A line that tells the user's licence.
        /// </summary>
        string GetLicenseInfo();

        /// <summary>
        /// Signs in with the user data that the account page hands back.
        /// </summary>
        bool TryLogin(string jsonData);

        Task<bool> TryLoginCNAsync(string email, string activationCode);

        Task<bool> TryLogOutAsync();

        void RaiseUserNameChanged();

        void LockNavigation();

        void UnlockNavigation();

        Task OnFirstTrialAsync();

        Task UpdateUserExtensionsLicenseDataAsync();

        /// <summary>
        /// Takes in the activation that the account page hands back for a signed-in user.
        /// </summary>
        Task OnActivationResultAsync(string userDataJson);
    }
}
