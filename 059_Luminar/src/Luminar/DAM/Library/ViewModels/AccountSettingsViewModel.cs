/*
 * Backs an account menu: shows the signed-in user's name, email, initials, avatar and license
 * text, and builds the menu of account actions. Construction subscribes to the license checker's
 * user-change event, starts a background read of the referral flag from remote config, then builds
 * the item templates and fills the user data. Each user change or referral-flag result rebuilds
 * the bound menu from the templates, adding the referral and upgrade entries according to license
 * state. The actions publish Prism events, open URLs or run the shared sign-out command, and each
 * sends analytics. Dispose detaches the user-change handler.
 */
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using Common.Core.Models.Image;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.UI.DataModels;
using Common.Infrastructure.MenuItems;
using Common.Web.Firebase;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Prism.Commands;
using Prism.Events;

namespace Luminar.DAM.Library.ViewModels;

public class AccountSettingsViewModel : ObservableItem, IDisposable
{
    /// <summary>
    /// Pack URI prefix for images embedded in another assembly; LoadResourceImage appends a file
    /// name to it.
    /// </summary>
    private const string ResourceBasePath = "pack://application:,,,/LuminarAI.UI;component/Resources/";

    private readonly ILicenseChecker _licenseChecker;
    private readonly IExtensionsManager _extensionsManager;
    private readonly IApplicationInfo _applicationInfo;
    private readonly IEventAggregator _eventAggregator;
    private readonly IDispatcher _dispatcher;
    private readonly IOnlineUrls _onlineUrls;
    private readonly IPluginHelper _pluginHelper;
    private readonly RemoteConfigService _remoteConfigService;

    /// <summary>
    /// Stays false until remote config answers, and stays false for good in the Chinese version or
    /// plugin mode, because the refresh returns early there.
    /// </summary>
    private bool _isReferralProgramEnabled;
    private string _userName;
    private string _userEmail;
    private string _licenseInfo;
    private string _noImageIconInitials;
    private BitmapFrame _avatar;
    private string _toolTipText;
    private BitmapImage _upgradeIcon;

    /// <summary>
    /// Template lists that are never bound directly; UpdateExportMenu copies them into a new
    /// collection on each rebuild, so the optional entries are never added twice.
    /// </summary>
    private List<ICommonMenuItem> _staticMenuItems;
    private List<ICommonMenuItem> _upgradeMenuItems;
    private ObservableCollection<ICommonMenuItem> _accountSettingsMenuList;
    private DelegateCommand _upgradePlanCommand;
    private DelegateCommand _myPlanCommand;
    private DelegateCommand _signOutCommand;
    private DelegateCommand _mySoftwareCommand;
    private DelegateCommand _mergeAccountsCommand;
    private DelegateCommand _getLuminarOnMobileCommand;
    private DelegateCommand _profileSettingsCommand;
    private DelegateCommand _referralProgramCommand;

    public string UserName
    {
        get => _userName;
        private set => SetProperty(ref _userName, value);
    }

    public string UserEmail
    {
        get => _userEmail;
        private set => SetProperty(ref _userEmail, value);
    }

    public string LicenseInfo
    {
        get => _licenseInfo;
        private set => SetProperty(ref _licenseInfo, value);
    }

    public string NoImageIconInitials
    {
        get => _noImageIconInitials;
        private set => SetProperty(ref _noImageIconInitials, value);
    }

    public BitmapFrame Avatar
    {
        get => _avatar;
        private set => SetProperty(ref _avatar, value);
    }

    public string ToolTipText
    {
        get => _toolTipText;
        private set => SetProperty(ref _toolTipText, value);
    }

    public ObservableCollection<ICommonMenuItem> AccountSettingsMenuList
    {
        get => _accountSettingsMenuList;
        private set => SetProperty(ref _accountSettingsMenuList, value);
    }

    /// <summary>
    /// Commands are created lazily on first read and cached, so the menu items built in Init and
    /// any bindings share the same instances.
    /// </summary>
    public DelegateCommand UpgradePlanCommand => _upgradePlanCommand ??= new DelegateCommand(UpgradePlanCommandExecute);

    public DelegateCommand MyPlanCommand => _myPlanCommand ??= new DelegateCommand(MyPlanCommandExecute);

    public DelegateCommandBase ReferralProgramCommand => _referralProgramCommand ??= new DelegateCommand(ReferralProgramCommandExecute);

    public DelegateCommand MySoftwareCommand => _mySoftwareCommand ??= new DelegateCommand(MySoftwareCommandExecute);

    public DelegateCommand MergeAccountsCommand => _mergeAccountsCommand ??= new DelegateCommand(MergeAccountsCommandExecute);

    public DelegateCommand GetLuminarOnMobileCommand => _getLuminarOnMobileCommand ??= new DelegateCommand(GetLuminarOnMobileCommandExecute);

    public DelegateCommand ProfileSettingsCommand => _profileSettingsCommand ??= new DelegateCommand(ProfileSettingsCommandExecute);

    public DelegateCommand SignOutCommand => _signOutCommand ??= new DelegateCommand(SignOutCommandExecute, SignOutCanExecute);

    public AccountSettingsViewModel(ILicenseChecker licenseChecker,
                                    IExtensionsManager extensionsManager,
                                    IApplicationInfo applicationInfo,
                                    IEventAggregator eventAggregator,
                                    IDispatcher dispatcher,
                                    IOnlineUrls onlineUrls,
                                    IPluginHelper pluginHelper,
                                    RemoteConfigService remoteConfigService)
    {
        _licenseChecker = licenseChecker;
        _extensionsManager = extensionsManager;
        _applicationInfo = applicationInfo;
        _eventAggregator = eventAggregator;
        _dispatcher = dispatcher;
        _onlineUrls = onlineUrls;
        _pluginHelper = pluginHelper;
        _remoteConfigService = remoteConfigService;

        Init();
    }

    private void Init()
    {
        Subscribe();
        // Fire-and-forget: failures are only logged. If the result arrives before the lists below
        // exist, UpdateExportMenu does nothing, and the UpdateUserData call at the end of Init
        // builds the menu anyway.
        RefreshReferralProgramEnabledAsync().DontAwaitLogError();
        _upgradeIcon = LoadResourceImage("upgradeIcon.png");
        // A frozen image can be read from any thread, which matters because the menu can be
        // rebuilt from an async continuation.
        _upgradeIcon.Freeze();
        _upgradeMenuItems =
        [
            new SelectableMenuItem
            {
                Name = "Upgrade Plan".Translate(),
                Image = _upgradeIcon,
                ImageHeight = 16,
                ImageWidth = 18,
                Command = UpgradePlanCommand
            },
            new MenuSeparator()
        ];
        // Nine entries, separators included; the fixed positions in UpdateExportMenu depend on
        // this order.
        _staticMenuItems = new List<ICommonMenuItem>
        {
            new SelectableMenuItem
            {
                Name = "My Plan".Translate(),
                Command = MyPlanCommand
            },
            new SelectableMenuItem
            {
                Name = "My Software".Translate(),
                Command = MySoftwareCommand
            },
            new SelectableMenuItem
            {
                Name = "Merge Accounts".Translate(),
                Command = MergeAccountsCommand
            },
            new MenuSeparator(),
            new SelectableMenuItem
            {
                Name = "Get Luminar on Mobile".Translate(),
                Command = GetLuminarOnMobileCommand
            },
            new MenuSeparator(),
            new SelectableMenuItem
            {
                Name = "Profile Settings".Translate(),
                Command = ProfileSettingsCommand
            },
            new MenuSeparator(),
            new SelectableMenuItem
            {
                Name = "Sign Out".Translate(),
                Command = SignOutCommand
            },
        };
        UpdateUserData();
    }

    /// <summary>
    /// Rebuilds the bound list from copies of the templates. The referral item is inserted before
    /// the upgrade pair, so index 3 still refers to the plain template order. With both shown, the
    /// 9 items become 10 and then 12, and the referral item ends up at index 5. The whole
    /// collection is replaced rather than edited, so the binding sees a single property change.
    /// </summary>
    private void UpdateExportMenu()
    {
        if (_staticMenuItems != null)
        {
            var items = new List<ICommonMenuItem>(_staticMenuItems);

            if (IsShowReferralButton())
            {
                // The referral entry goes right after "Merge Accounts", before the first separator.
                items.Insert(3, new SelectableMenuItem
                {
                    Name = "Referral Program".Translate(),
                    Command = ReferralProgramCommand
                });
            }

            // The upgrade item and its separator go at the top of the menu.
            if (IsShowUpgradeButton())
            {
                items.InsertRange(0, _upgradeMenuItems);
            }

            AccountSettingsMenuList = new ObservableCollection<ICommonMenuItem>(items);
        }
    }

    private BitmapImage LoadResourceImage(string imageName)
    {
        var absoluteAddress = ResourceBasePath + imageName;
        var uri = new Uri(absoluteAddress, UriKind.Absolute);
        return new BitmapImage(uri);
    }

    /// <summary>
    /// Example: a non-Chinese, non-freemium Lite license shows the button. A freemium license hides
    /// it even when it needs an upgrade.
    /// </summary>
    private bool IsShowUpgradeButton()
    {
        return !_applicationInfo.IsChineseVersion && !_licenseChecker.IsFreemium && (_licenseChecker.IsLiteVersion || _licenseChecker.IsNeedUpgrade);
    }

    /// <summary>
    /// All five conditions must hold; the first one is false until the remote-config read in
    /// RefreshReferralProgramEnabledAsync completes.
    /// </summary>
    private bool IsShowReferralButton()
    {
        return _isReferralProgramEnabled && !_applicationInfo.IsChineseVersion && !_licenseChecker.IsLiteVersion && !_licenseChecker.IsTrial && _licenseChecker.IsReferral;
    }

    private async Task RefreshReferralProgramEnabledAsync()
    {
        if (_applicationInfo.IsChineseVersion || _pluginHelper.IsPluginMode)
        {
            return;
        }

        // The remote key defaults to false, so the referral entry stays hidden when the key is
        // absent.
        var isEnabled = await _remoteConfigService.GetBoolAsync("enable_referral_program", false).FreeContext();
        _isReferralProgramEnabled = isEnabled;
        // The continuation may not be on the UI thread, so the rebuild is marshalled through the
        // dispatcher.
        _dispatcher.Invoke(UpdateExportMenu);
    }

    private void Subscribe()
    {
        _licenseChecker.UserChanged += OnUserChanged;
    }

    private void Unsubscribe()
    {
        _licenseChecker.UserChanged -= OnUserChanged;
    }

    /// <summary>
    /// The user name passed by the event is ignored; all values are read again from the license
    /// checker.
    /// </summary>
    private void OnUserChanged(string userName)
    {
        UpdateUserData();
    }

    private void UpdateUserData()
    {
        // All bound properties and the menu are updated inside one dispatcher call, whichever
        // thread raised the change.
        _dispatcher.Invoke(() =>
        {
            UserName = _licenseChecker.GetUserName();
            UserEmail = _licenseChecker.GetUserEmail();
            LicenseInfo = _licenseChecker.GetLicenseInfo();
            // When the name is just the email, it is cleared so the initials come from the email
            // instead.
            if (UserName == UserEmail)
            {
                UserName = null;
            }

            // Takes the first letter of each space-separated word, so "first last" gives "FL".
            // Without a name it uses the first email character, and with neither it uses an empty
            // string.
            var noImageIconInitials = !string.IsNullOrWhiteSpace(UserName)
                ? string.Concat(UserName.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p[0]))
                : !string.IsNullOrEmpty(UserEmail) ? UserEmail[0].ToString() : string.Empty;

            NoImageIconInitials = noImageIconInitials.ToUpper();

            var userAvatar = _licenseChecker.GetUserAvatar();
            // An empty or missing avatar gives a null Avatar.
            Avatar = !userAvatar.IsNullOrEmpty() ? NativeImageCodec.LoadImage(userAvatar) : null;
            // A null email or license text becomes empty in the concatenation, so the tooltip
            // still has its line break.
            ToolTipText = UserEmail + "\n" + LicenseInfo;

            UpdateExportMenu();
        });
    }

    private void UpgradePlanCommandExecute()
    {
        ShowUpgradeShop(UtmEventsEnum.BuyButton);
    }

    private void MyPlanCommandExecute()
    {
        ShowUpgradeShop(UtmEventsEnum.None);
    }

    /// <summary>
    /// Upgrade Plan and My Plan open the same shop and differ only in the UTM value. Both send the
    /// same analytics event.
    /// </summary>
    private void ShowUpgradeShop(UtmEventsEnum utmEvent)
    {
        _eventAggregator.GetEvent<ShowUpgradeShop>().Publish(utmEvent);
        Analytics.Send(AnalyticsEventsEnum.UpgradeButtonAccountMenu, "Account Menu");
    }

    private void ReferralProgramCommandExecute()
    {
        _eventAggregator.GetEvent<ShowReferralProgram>().Publish(UtmEventsEnum.ReferralProgramProfileSettingsMenu);
        Analytics.Send(AnalyticsEventsEnum.ReferralProgramClick, UtmEventsEnum.ReferralProgramProfileSettingsMenu.GetCampaign());
    }

    private void MySoftwareCommandExecute()
    {
        UrlManager.OpenUrl(_onlineUrls.MySoftware, false, false);
        Analytics.Send(AnalyticsEventsEnum.MyPluginsAccountMenu, null);
    }

    private void MergeAccountsCommandExecute()
    {
        _eventAggregator.GetEvent<MergeAccount>().Publish();
        Analytics.Send(AnalyticsEventsEnum.MergeAccountsAccountMenu, null);
    }

    private void GetLuminarOnMobileCommandExecute()
    {
        UrlManager.OpenUrl(_onlineUrls.GetLuminarOnMobile, false, false);
        Analytics.Send(AnalyticsEventsEnum.GetLuminarOnMobileAccountMenu, null);
    }

    private void ProfileSettingsCommandExecute()
    {
        UrlManager.OpenUrl(_onlineUrls.ProfileSettings, false, false);
        Analytics.Send(AnalyticsEventsEnum.ProfileSettingsAccountMenu, null);
    }

    private void SignOutCommandExecute()
    {
        // Sign-out is delegated to the shared files-command mediator, and SignOutCanExecute asks
        // the same command, so the menu item's enabled state follows it.
        CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.AccountSignOut.Execute();
        Analytics.Send(AnalyticsEventsEnum.SignOutProfileSettings, null);
        Analytics.Send(AnalyticsEventsEnum.SignOutAccountMenu, null);
    }

    private bool SignOutCanExecute()
    {
        return CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.AccountSignOut.CanExecute();
    }

    /// <summary>
    /// Without unsubscribing, the license checker keeps this instance alive and goes on calling
    /// UpdateUserData.
    /// </summary>
    public void Dispose()
    {
        Unsubscribe();
    }
}
