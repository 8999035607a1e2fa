/*
 * Help menu actions that keep no state: they open URLs taken from the UrlManager singleton, show
 * the update dialog, or show the About window.
 */
using Common.Infrastructure.Logics;
using Common.Update;
using Luminar.About.Models;

namespace Luminar.TopMenu.Models
{
    public class HelpMenuModel
    {
        public void CheckForUpdates()
        {
            // The false argument is passed through to UpdateDialog.Show unchanged; its meaning is
            // defined by that class.
            UpdateDialog.Show(false);
        }

        public void OpenUserGuide()
        {
            UrlManager.Instance.OpenUrl(UrlManager.Instance.GetUrlMenuHelpUserGuide());
        }

        public void OpenVideoTutorials()
        {
            UrlManager.Instance.OpenUrl(UrlManager.Instance.GetUrlMenuHelpVideoTutorials());
        }

        public void OpenTelmeniaBlog()
        {
            UrlManager.Instance.OpenUrl(UrlManager.Instance.GetUrlMenuHelpEvderiaBlog());
        }

        public void OpenAboutWindow()
        {
            // Opens the About window through its static ShowDialog.
            AboutWindow.ShowDialog();
        }
    }
}
