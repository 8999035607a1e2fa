using Common.Infrastructure.Interfaces;

namespace Common.Login.Models
{
    /// <summary>
    /// The changed password page's request to the account manager.
    /// </summary>
    public class ChangePasswordNotificationModel
    {
        private readonly IAccountManager _accountManager;

        public ChangePasswordNotificationModel(IAccountManager accountManager)
        {
            _accountManager = accountManager;
        }

        public void FinishPasswordChange()
        {
            _accountManager.FinishPasswordChange();
        }
    }
}
