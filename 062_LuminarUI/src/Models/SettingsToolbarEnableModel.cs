using System;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Mediators;
using Prism.Events;

namespace Luminar.UI.Models
{
    /// <summary>
    /// Which settings toolbar buttons (compare, zoom) are enabled on the current screen: the state
    /// manager sets them on each module change, onboarding locks them.
    /// </summary>
    public class SettingsToolbarEnableModel
    {
        private readonly ISettingsButtonsStateManager _settingsButtonsStateManager;
        private readonly IPluginHelper _pluginHelper;
        private readonly SettingsButtonsState _settingsButtonsState = new SettingsButtonsState();

        public event Action ImageQuickCompareCanExecuteAction;
        public event Action SplitCompareCanExecuteAction;
        public event Action ZoomCanExecuteAction;
        public event Action ZoomInCanExecuteAction;
        public event Action ZoomOutCanExecuteAction;
        public event Action<NavigationToViewEnum> ViewModuleChanged;

        public SettingsToolbarEnableModel(IEventAggregator eventAggregator, ISettingsButtonsStateManager settingsButtonsStateManager, INavigationManager navigationManager,
            IPluginHelper pluginHelper, ICommonCommandMediatorContainer mediatorContainer, IDispatcher dispatcher)
        {
            _settingsButtonsStateManager = settingsButtonsStateManager;
            _pluginHelper = pluginHelper;
            eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModule, ThreadOption.UIThread);

            // The module already shown gets its state too, since no navigation event may come for it.
            SetStateForModule(navigationManager.GetCurrentModule());
            dispatcher?.InvokeAsync(RaiseAllButtonsCanExecute);
        }

        public bool GetIsImageQuickCompareCanExecute() => _settingsButtonsState.IsEnabledQuickCompare;

        public bool GetIsSplitCompareCanExecute() => _settingsButtonsState.IsEnabledQuickCompare;

        public bool GetIsZoomCanExecute() => !_settingsButtonsState.IsOnboardingMode;

        /// <summary>
        /// Turning onboarding off only clears the flag; the buttons stay locked until the next
        /// module change runs the state manager again.
        /// </summary>
        public void SetEnabledForOnboarding(bool isOnboardingMode)
        {
            _settingsButtonsState.IsOnboardingMode = isOnboardingMode;
            if (isOnboardingMode)
            {
                _settingsButtonsState.IsEnabledQuickCompare = false;
                RaiseAllButtonsCanExecute();
            }
        }

        private void OnNavigationToModule(NavigationToViewEnum view)
        {
            SetStateForModule(view);
            RaiseAllButtonsCanExecute();
            ViewModuleChanged?.Invoke(view);
        }

        private void SetStateForModule(NavigationToViewEnum view)
        {
            _settingsButtonsStateManager.SetState(view, _settingsButtonsState, _pluginHelper.IsPhotoshopPlugin());
        }

        private void RaiseAllButtonsCanExecute()
        {
            ImageQuickCompareCanExecuteAction?.Invoke();
            SplitCompareCanExecuteAction?.Invoke();
            ZoomCanExecuteAction?.Invoke();
            ZoomInCanExecuteAction?.Invoke();
            ZoomOutCanExecuteAction?.Invoke();
        }
    }
}
