using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Interfaces;

namespace Common.Login.Models
{
    /// <summary>
    /// The activation page's requests to the account manager.
    /// </summary>
    public class ActivationModel
    {
        private readonly IAccountManager _accountManager;

        public ActivationModel(IAccountManager accountManager)
        {
            _accountManager = accountManager;
        }

        public void ContinueTrial(bool canUnlockNavigation)
        {
            _accountManager.ContinueTrial(canUnlockNavigation);
        }

        public void SignOut()
        {
            _accountManager.SignOut().DontAwaitLogError();
        }

        /// <summary>
        /// The licence the page hands over after an activation.
        /// </summary>
        public void UpdateLicense(string userDataJson)
        {
            _accountManager.UpdateActivation(userDataJson).DontAwaitLogError();
        }
    }
}
