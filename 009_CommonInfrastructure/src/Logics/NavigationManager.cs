using System;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.LicenseEvents;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Mediators;
using Prism.Events;

namespace Common.Infrastructure.Logics
{
    /// <summary>
    /// Process-wide record of the module the editor shows. Navigating keeps the module left behind
    /// and announces the new one through NavigationToModuleEvent, then NavigationToModuleFinishedEvent.
    /// While the licence holds the program (LockByLicense), only the licence screens are navigated to.
    /// </summary>
    public class NavigationManager : INavigationManager
    {
        private static readonly object SyncRoot = new object();
        private static NavigationManager _instance;

        private readonly IEventAggregator _eventAggregator;

        // Static, so the instance the container makes and Instance record one module.
        private static NavigationToViewEnum _currentModule;
        private static NavigationToViewEnum _previousModule;
        // The module shown before the mask modes were entered, which ExitBrushModeAsync goes back to.
        private static NavigationToViewEnum _moduleBeforeMaskMode;

        // Set while the licence holds the program: it tells whether the licence now lets the
        // program be used. Static, so every instance keeps one lock.
        private static Func<bool> _licenseLock;

        public NavigationManager()
        {
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
        }

        public static NavigationManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (_instance == null)
                            _instance = new NavigationManager();
                    }
                }

                return _instance;
            }
        }

        public NavigationToViewEnum GetCurrentModule() => _currentModule;

        public NavigationToViewEnum GetPreviousModule() => _previousModule;

        public bool IsCurrentModule(NavigationToViewEnum module) => _currentModule == module;

        /// <summary>
        /// Whether the licence holds the program, so that only its licence screens may be used.
        /// </summary>
        public bool IsLockedByLicense => _licenseLock != null;

        /// <summary>
        /// The screens that ask for or tell of a licence: sign-in, trial and activation, licences,
        /// an overdue subscription and the password change.
        /// </summary>
        public static bool IsLicenseModule(NavigationToViewEnum module) => module is NavigationToViewEnum.Login
            or NavigationToViewEnum.TrialInfo or NavigationToViewEnum.ChooseLicense
            or NavigationToViewEnum.SubscriptionOverdue or NavigationToViewEnum.PasswordNotification;

        /// <summary>
        /// Holds the program at its licence screens until UnLockByLicense finds that the licence
        /// lets it be used; a lock already held keeps its own check.
        /// </summary>
        public void LockByLicense(Func<bool> isLicenseUsable)
        {
            lock (SyncRoot)
            {
                if (_licenseLock != null)
                    return;

                _licenseLock = isLicenseUsable;
            }

            _eventAggregator.GetEvent<LicenseLockChanged>().Publish(true);
        }

        /// <summary>
        /// Releases the licence's hold when the licence now lets the program be used; otherwise the
        /// program stays at its licence screens.
        /// </summary>
        public void UnLockByLicense()
        {
            lock (SyncRoot)
            {
                if (_licenseLock == null || !_licenseLock())
                    return;

                _licenseLock = null;
            }

            _eventAggregator.GetEvent<LicenseLockChanged>().Publish(false);
        }

        /// <summary>
        /// While the licence holds the program, a module other than a licence screen is refused: it
        /// is neither recorded nor announced.
        /// </summary>
        public void NavigateToModule(NavigationToViewEnum module)
        {
            lock (SyncRoot)
            {
                if (IsLockedByLicense && !IsLicenseModule(module))
                    return;

                // A module used while staying in a mask mode leaves that mode current.
                if (!IsKeptInMaskMode(module) || !IsInMaskMode())
                {
                    if (!IsInMaskMode())
                    {
                        _moduleBeforeMaskMode = _currentModule;
                    }

                    _previousModule = _currentModule;
                    _currentModule = module;
                }
            }

            _eventAggregator.GetEvent<NavigationToModuleEvent>().Publish(module);
            _eventAggregator.GetEvent<NavigationToModuleFinishedEvent>().Publish(module);
        }

        public Task NavigateToModuleAsync(NavigationToViewEnum module)
        {
            NavigateToModule(module);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Goes back to the module shown before the current one.
        /// </summary>
        public Task NavigateToPreviousModuleAsync()
        {
            return NavigateToModuleAsync(_previousModule);
        }

        /// <summary>
        /// Shows the view mode given; the library is shown through the panels' ShowLibrary command,
        /// as the top toolbar's library button does. Refused while the licence holds the program.
        /// </summary>
        public Task NavigateToViewModeAsync(ViewModesEnum viewMode)
        {
            if (viewMode == ViewModesEnum.MyLibrary && !IsLockedByLicense)
            {
                CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().PanelsVisibilityCommands.ShowLibrary.Execute();
            }

            return Task.CompletedTask;
        }

        public bool IsNotCropMode() => !IsCurrentModule(NavigationToViewEnum.Crop);

        /// <summary>
        /// The generative modules: the object eraser and the generative swap.
        /// </summary>
        public bool IsCurrentModuleGenerative() => IsCurrentModule(NavigationToViewEnum.ObjectEraser) || IsCurrentModule(NavigationToViewEnum.GenerativeSwap);

        /// <summary>
        /// The mask brush modules: luminosity, red eye and retouch masks.
        /// </summary>
        public bool IsBrushMode() => _currentModule == NavigationToViewEnum.LuminosityMask
                                     || _currentModule == NavigationToViewEnum.RedEyeMask
                                     || _currentModule == NavigationToViewEnum.RetouchMask;

        /// <summary>
        /// A mask brush module or a mask mode (MaskModesManager.IsMaskMode).
        /// </summary>
        private bool IsInMaskMode() => IsBrushMode() || MaskModesManager.Instance.IsMaskMode(_currentModule);

        /// <summary>
        /// The modules used while staying in a mask mode, which keep it and its view: the Layers
        /// tool's mask actions (Modify), a tool's adjustments, the processing tips and the masking
        /// panel's lists.
        /// </summary>
        public static bool IsKeptInMaskMode(NavigationToViewEnum module) => module is NavigationToViewEnum.Modify
            or NavigationToViewEnum.AdjustmentView or NavigationToViewEnum.NavigateProcessingTip or NavigationToViewEnum.NavigateHideTip
            or NavigationToViewEnum.MaskingViewSettings or NavigationToViewEnum.MaskingTabs;

        /// <summary>
        /// Leaves a mask mode for the module shown before the mask modes were entered (the
        /// filter-masking module of dodge and burn, say), or for the editor (Editor, which a tool's
        /// collapse leaves masking for) when that module is one used while staying in the mask
        /// (the masking panel's lists); elsewhere does nothing.
        /// </summary>
        public Task ExitBrushModeAsync() => !IsInMaskMode() ? Task.CompletedTask
            : NavigateToModuleAsync(IsKeptInMaskMode(_moduleBeforeMaskMode) ? NavigationToViewEnum.Editor : _moduleBeforeMaskMode);

        /// <summary>
        /// The tool modules, which work on the image in place of the editor's panels.
        /// </summary>
        public bool IsInToolsMode() => _currentModule is NavigationToViewEnum.Crop or NavigationToViewEnum.Erase
            or NavigationToViewEnum.Clone or NavigationToViewEnum.Transform or NavigationToViewEnum.SetOrientation
            or NavigationToViewEnum.ObjectEraser or NavigationToViewEnum.GenerativeSwap || IsInExtendedToolsMode();

        /// <summary>
        /// The masking modules a filter opens over its panel, the mask modes among them; collapsing
        /// the filter leaves them.
        /// </summary>
        public bool IsInExtendedToolsMode() => _currentModule is NavigationToViewEnum.Masking or NavigationToViewEnum.FilterMasking
            or NavigationToViewEnum.LocalAdjustmentMasking or NavigationToViewEnum.MaskActions
            or NavigationToViewEnum.SmartObjectMaskingSettingsView or NavigationToViewEnum.ColorSelection || IsInMaskMode();
    }
}
