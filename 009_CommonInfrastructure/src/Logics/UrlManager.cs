using System.Diagnostics;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Unity;

namespace Common.Infrastructure.Logics
{
    /// <summary>
    /// Hands out the program's web addresses, read from the URL set registered in the program's
    /// container, and opens web pages in the user's default browser.
    /// </summary>
    public class UrlManager
    {
        public static UrlManager Instance { get; } = new UrlManager();

        private UrlManager()
        {
        }

        private static IOnlineUrls OnlineUrls => IOContainer.Instance.Resolve<IOnlineUrls>();

        public static void OpenUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        /// <summary>
        /// Opens the page; the flags say whether the address is one of the user's account and
        /// whether it is a help page. The address is opened as it is given.
        /// </summary>
        public static void OpenUrl(string url, bool isAccountUrl, bool isHelpUrl = false)
        {
            OpenUrl(url);
        }

        /// <summary>
        /// The address of the document that describes the newest version.
        /// </summary>
        public string GetUrlUpdateServer()
        {
            return OnlineUrls.UpdateServer;
        }

        /// <summary>
        /// The file name the downloaded installer is saved under.
        /// </summary>
        public string GetFileInstaller()
        {
            return OnlineUrls.UpdateInstaller;
        }

        /// <summary>
        /// The pages that the editor's Help and account menus open.
        /// </summary>
        public string GetUrlMenuHelpUserGuide()
        {
            return OnlineUrls.MenuHelpUserGuide;
        }

        public string GetUrlMenuHelpVideoTutorials()
        {
            return OnlineUrls.MenuHelpVideoTutorials;
        }

        public string GetUrlMenuHelpEvderiaBlog()
        {
            return OnlineUrls.MenuHelpEvderiaBlog;
        }

        public string GetUrlMenuAccountLogIn()
        {
            return OnlineUrls.MenuAccountLogIn;
        }

        public string GetUrlMenuAccountQuickAccess()
        {
            return OnlineUrls.MenuAccountQuickAccess;
        }

        public string GetUrlMenuAccountMySoftware()
        {
            return OnlineUrls.MenuAccountMySoftware;
        }

        public string GetMenuHelpReferEarn()
        {
            return OnlineUrls.MenuHelpReferEarn;
        }

        public string GetUrlMenuAccountPhotoContests()
        {
            return OnlineUrls.MenuAccountPhotoContests;
        }

        public string GetUrlMenuAccountExclusiveVideos()
        {
            return OnlineUrls.MenuAccountExclusiveVideos;
        }

        public string GetUrlMenuAccountContactEvderia()
        {
            return OnlineUrls.MenuAccountContactEvderia;
        }

        /// <summary>
        /// The page where the user contacts the support team.
        /// </summary>
        public string GetSupportURL()
        {
            return OnlineUrls.MenuHelpContactEvderia;
        }
    }
}
