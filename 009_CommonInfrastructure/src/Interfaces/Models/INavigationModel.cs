using System;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces.Models
{
    /// <summary>
    /// The main content's navigation: which view, stripe and web view are shown, the activation and
    /// trial views shown before the first activated view, and closing.
    /// </summary>
    public interface INavigationModel
    {
        event Action<object> CurrentViewChanged;

        event Action<object> CurrentLeftPanelViewModelChanged;

        event Action<object> CurrentStripeViewModelChanged;

        event Action<IView> WebViewChanged;

        event Func<NavigationToViewEnum, Task> NavigationStarted;

        void InitViewModels();

        Task<bool> ShowActivationViewAsync(LicenseTypeEnum licenseType);

        Task<bool> ShowTrialViewAsync();

        void ShowTutorialNotification();

        void SetFirstActivatedView();

        void ChangePanelVisibilityOnModuleChanged();

        void Close();
    }
}
