using Common.Infrastructure.Interfaces;

namespace Common.Login.Models
{
    /// <summary>
    /// The sign-in page's requests to the account manager.
    /// </summary>
    public class AccountLoginModel
    {
        private readonly IAccountManager _accountManager;

        public AccountLoginModel(IAccountManager accountManager)
        {
            _accountManager = accountManager;
        }

        /// <summary>
        /// Signs in with the user data the page hands over; false when the licence server refuses.
        /// </summary>
        public bool Login(string userDataJson)
        {
            return _accountManager.Login(userDataJson);
        }

        public void FinishPasswordChange()
        {
            _accountManager.FinishPasswordChange();
        }
    }
}
