/*
 * Account menu actions that keep no state: each method asks the UrlManager singleton for one URL
 * and opens it through the same manager.
 */
using Common.Infrastructure.Logics;

namespace Luminar.TopMenu.Models
{
    public class TelmeniaAccountMenuModel
    {
        public void LogIn()
        {
            UrlManager.Instance.OpenUrl(UrlManager.Instance.GetUrlMenuAccountLogIn());
        }

        public void QuickAccess()
        {
            UrlManager.Instance.OpenUrl(UrlManager.Instance.GetUrlMenuAccountQuickAccess());
        }

        public void MySoftware()
        {
            UrlManager.Instance.OpenUrl(UrlManager.Instance.GetUrlMenuAccountMySoftware());
        }

        public void ReferEarn()
        {
            // Unlike the other items, this URL comes from the GetMenuHelpReferEarn getter.
            UrlManager.Instance.OpenUrl(UrlManager.Instance.GetMenuHelpReferEarn());
        }

        public void PhotoContests()
        {
            UrlManager.Instance.OpenUrl(UrlManager.Instance.GetUrlMenuAccountPhotoContests());
        }

        public void ExclusiveVideos()
        {
            UrlManager.Instance.OpenUrl(UrlManager.Instance.GetUrlMenuAccountExclusiveVideos());
        }

        public void ContactTelmenia()
        {
            UrlManager.Instance.OpenUrl(UrlManager.Instance.GetUrlMenuAccountContactEvderia());
        }
    }
}
