/*
 * Runs the Facebook share panel. On construction it sets the title, the icon and a reduced preview
 * of the current render, then tries a saved access token; if that fails it points the embedded
 * browser at the model's login URL. Each browser navigation goes through NavigatedCommand to the
 * model's OAuth parser, and a successful result stores the token, shows the user name and hides
 * the browser. ShareCommand uploads the current image with the Status text using that token, then
 * either shows the returned message or raises IsCloseShareWindow.
 */
using System;
using Facebook;
using Prism.Commands;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Common.Core.Interfaces;
using Common.Localizer.Helpers;
using Common.TabMenu.Models;
using Common.Infrastructure.Common;

namespace Common.TabMenu.ViewModels
{
    public class FacebookShareViewModel : ShareBaseViewModel
    {
        /// <summary>
        /// Every path that sets both _isShowBrowser and _isUserLogin sets them to opposite values,
        /// which switches the view between the login browser and the share form.
        /// </summary>
        private bool _isShowBrowser;
        private Uri _browserUri;
        private bool _isCloseShareWindow;
        private bool _isUserLogin;
        private BitmapSource _shareImage;
        private IRenderManager _renderManager;
        private string _status;
        private string _userInfo;
        /// <summary>
        /// Stays null until CheckAccessToken or a successful OAuth result sets it; sharing and
        /// log-out pass it to the model as it stands.
        /// </summary>
        private string _accessToken;
        private FacebookShareModel _model;

        #region Свойства
        public Uri BrowserUri
        {
            get => _browserUri;
            set { _browserUri = value; RaisePropertyChanged(() => BrowserUri); }
        }

        public string UserInfo
        {
            get => _userInfo;
            set { _userInfo = value; RaisePropertyChanged(() => UserInfo);}
        }

        public string Status
        {
            get => _status;
            set { _status = value; RaisePropertyChanged(() => Status);}
        }

        public bool IsCloseShareWindow
        {
            get => _isCloseShareWindow;
            set { _isCloseShareWindow = value; RaisePropertyChanged(() => IsCloseShareWindow);}
        }

        public bool IsShowBrowser
        {
            get => _isShowBrowser;
            set { _isShowBrowser = value; RaisePropertyChanged(() => IsShowBrowser); }
        }

        public bool IsUserLogin
        {
            get => _isUserLogin;
            set { _isUserLogin = value; RaisePropertyChanged(() => IsUserLogin); }
        }

        public BitmapSource ShareImage
        {
            get => _shareImage;
            set { _shareImage = value; RaisePropertyChanged(() => ShareImage); }
        }
        #endregion

        #region Команды
        private DelegateCommand<NavigationEventArgs> _navigatedCommand;

        /// <summary>
        /// Each command is built on first read and then reused, so every binding gets the same
        /// instance.
        /// </summary>
        public DelegateCommand<NavigationEventArgs> NavigatedCommand =>
            _navigatedCommand ?? (_navigatedCommand = new DelegateCommand<NavigationEventArgs>(NavigatedCommandExecute));

        private DelegateCommand _shareCommand;

        public DelegateCommand ShareCommand =>
            _shareCommand ?? (_shareCommand = new DelegateCommand(ShareCommandExecute));

        private DelegateCommand _logOutCommand;

        public DelegateCommand LogOutCommand =>
            _logOutCommand ?? (_logOutCommand = new DelegateCommand(LogOutCommandExecute));
        #endregion

        #region Конструктор
        public FacebookShareViewModel(IRenderManager renderManager)
        {
            // The null check runs before Init, because Init reads the current image from the
            // render manager right away.
            _renderManager = renderManager ?? throw new ArgumentNullException(nameof(renderManager));

            Init();
        }
        #endregion

        #region Приватные методы
        private void Init()
        {
            Title = TranslatorExtension.Translate("Share to Facebook");
            IconFile = PrepareImageHelper.IconForShare("pack://application:,,,/Common.TabMenu;component/Resources/share_facebook_icon@2x.png");
            // Starting with an empty string means SharePhoto gets empty text rather than null when
            // nothing is typed.
            Status = "";
            IsUserLogin = false;
            IsShowBrowser = true;

            _model = new FacebookShareModel();
            // This copy is only a preview; ShareCommandExecute reads the current image again at
            // share time.
            ShareImage = PrepareImageHelper.ConvertToSmallImage(_renderManager.GetImageCurrent().Image, 185);

            // With a saved token that resolves to a user name, the browser is never shown;
            // otherwise the user starts on the login page.
            if (!CheckAccessToken())
            {
                LoginUser();
            }

        }

        #region Login
        private void LoginUser()
        {
            BrowserUri = _model.GetLoginUrl();
        }

        /// <summary>
        /// Switches the view back to the browser and navigates it to the model's log-out URL; that
        /// navigation is then passed through NavigatedCommand like any other.
        /// </summary>
        private void LogOutCommandExecute()
        {
            IsUserLogin = false;
            IsShowBrowser = true;
            BrowserUri = _model.GetLogOutUrl(_accessToken);
        }

        /// <summary>
        /// A token counts as valid only if it is non-empty and the model returns a non-empty user
        /// name for it; on either failure it returns false and leaves the fields and flags
        /// unchanged.
        /// </summary>
        private bool CheckAccessToken()
        {
            var accessToken = _model.LoadAccessToken();
            if (string.IsNullOrEmpty(accessToken))
                return false;

            var userName = _model.GetUserName(accessToken);
            if (string.IsNullOrEmpty(userName))
                return false;

            _accessToken = accessToken;
            UserInfo = userName;
            IsUserLogin = true;
            IsShowBrowser = false;

            return true;
        }

        private void UserLoginExecute(FacebookOAuthResult oauthResult)
        {
            // A null result is ignored, so a navigation that yields no OAuth result changes
            // nothing.
            if (oauthResult == null)
                return;

            if (oauthResult.IsSuccess)
            {
                IsShowBrowser = false;
                _accessToken = _model.GetAccessToken(oauthResult);
                UserInfo = _model.GetUserName(_accessToken);
                IsUserLogin = true;
            }
            else
            {
                // An "access_denied" error closes the share window; any other error shows its
                // description and leaves the browser open.
                if (oauthResult.Error == "access_denied")
                {
                    IsCloseShareWindow = true;
                }
                else
                {
                    MessageBox.Show(oauthResult.ErrorDescription);
                }
            }
        }

        #endregion Login

        #region Sharing

        private void ShareCommandExecute()
        {
            // The model returns a message string; null or empty counts as success and closes the
            // window, and anything else is shown while the window stays open.
            string resultShare = _model.SharePhoto(_accessToken, Status, _renderManager.GetImageCurrent().Image);

            if(!string.IsNullOrEmpty(resultShare))
            {
                MessageBox.Show(resultShare);
            }
            else
            {
                IsCloseShareWindow = true;
            }
        }

        #endregion Sharing

        #region Browser navigating

        private void NavigatedCommandExecute(NavigationEventArgs args)
        {
            // Every navigation is parsed, not only the final redirect, so UserLoginExecute depends
            // on null to skip the others.
            var oauthResult = _model.ParseOAuthResult(args.Uri);

            UserLoginExecute(oauthResult);
        }

        #endregion Browser navigating


        #endregion Приватные методы
    }
}
