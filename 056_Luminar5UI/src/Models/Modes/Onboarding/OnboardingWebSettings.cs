/*
 * Builds the settings for the onboarding web view: it installs an onboarding JS object container
 * and fixes the view at 370 by 300.
 */
using Common.Web.Interfaces;
using System.Windows;
using Common.UI.Helpers;
using Common.Web.Helpers;
using Common.Web.DataModels;
using Common.Core.Extensions;
using Common.Settings;
namespace Luminar5.UI.Models.Modes.Onboarding
{
    class OnboardingCefJsObject
    {

    }
    public class OnboardingWebSettings : WebBrowserSettingsBase
    {
        public OnboardingWebSettings() : base()
        {
            CefJsObjectContainer = new OnboardingCefJsObjectContainer();
            this.Width = 370;
            this.Height = 300;
        }

    }

}
