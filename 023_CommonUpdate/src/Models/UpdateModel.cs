/*
 * Drives an update dialog step by step over four view and model pairs that share one request
 * helper and one version helper. SetDialogState starts it by showing the check view and starting a
 * background check. The check result then selects the description view, the updated view or an
 * immediate finish, and the description model's LoadUpdate switches to the load view. Each view
 * swap raises ViewChanged so a host can fetch GetCurrentView, and any sub-model's UpdateFinished
 * is forwarded as this class's UpdateFinished.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Prism.Ioc;
using Common.Infrastructure.Helpers;
using Common.Infrastructure.Logics;
using Common.MVVM;
using Common.Update.DataModels;
using Common.Update.Helpers;
using Common.Update.Interfaces;
using Common.Update.ViewModels;
using Common.Update.Views;
using Unity;

using System;
using System.Windows;
using System.Windows.Threading;

namespace Common.Update.Models
{
    public class UpdateModel
    {
        /// <summary>
        /// Set by SetDialogState; decides whether a negative check shows the updated view or
        /// finishes at once, and whether DescriptionShowed fires.
        /// </summary>
        private bool _canShowDialogAfterCheck;
        private object _currentView;

        private readonly IRequestHelper _requestHelper;
        private readonly IVersionHelper _versionHelper;

        private readonly CheckUpdateModel _checkUpdateModel;
        private readonly UpdateDescriptionModel _updateDescriptionModel;
        private readonly UpdatedModel _updatedModel;
        private readonly LoadUpdateModel _loadUpdateModel;

        public Action UpdateFinished;
        public Action ViewChanged;
        public Action DescriptionShowed;

        /// <summary>
        /// Raised with the check's answer: whether a newer version is available.
        /// </summary>
        public Action<bool> CheckFinished;

        private readonly CheckUpdateView _checkUpdateView;
        private readonly LoadUpdateView _loadUpdateView;
        private readonly UpdateDescriptionView _updateDescriptionView;
        private readonly UpdatedView _updatedView;

        /// <summary>
        /// Sub-models and views are created once and reused across steps; a fresh view model is
        /// built each time a step is entered.
        /// </summary>
        public UpdateModel()
        {
            _requestHelper = new HttpRequestHelper();
            _versionHelper = new VersionHelper();

            _checkUpdateModel = new CheckUpdateModel(_requestHelper, _versionHelper);
            _checkUpdateModel.CheckUpdateFinished += OnCheckUpdateFinished;
            _checkUpdateModel.UpdateFinished += OnUpdateFinished;
            _checkUpdateView = new CheckUpdateView();

            _updateDescriptionModel = new UpdateDescriptionModel(_requestHelper);
            _updateDescriptionModel.LoadUpdate += OnLoadUpdate;
            _updateDescriptionModel.UpdateFinished += OnUpdateFinished;
            _updateDescriptionView = new UpdateDescriptionView();


            _updatedModel = new UpdatedModel(_versionHelper);
            _updatedModel.UpdateFinished += OnUpdateFinished;
            _updatedView = new UpdatedView();

            _loadUpdateModel = new LoadUpdateModel(_requestHelper);
            _loadUpdateModel.UpdateFinished += OnUpdateFinished;
            _loadUpdateView = new LoadUpdateView();
        }

        /// <summary>
        /// Write-only, so every switch goes through OnCurrentViewChanged; readers use
        /// GetCurrentView instead.
        /// </summary>
        private object CurrentView
        {
            set
            {
                _currentView = value;
                OnCurrentViewChanged();
            }
        }

        public object GetCurrentView()
        {
            return _currentView;
        }

        public void SetDialogState(bool canShowDialogAfterCheck)
        {
            _canShowDialogAfterCheck = canShowDialogAfterCheck;
            // DataContext is assigned later through the dispatcher, so it may land after
            // CurrentView has changed and after the check has started.
            SetDataContext(_checkUpdateView, new CheckUpdateViewModel(_checkUpdateModel));
            CurrentView = _checkUpdateView;
            _checkUpdateModel.CheckForUpdatesAsync();
        }

        private void OnCurrentViewChanged()
        {
            ViewChanged?.Invoke();
        }

        private void OnUpdateFinished()
        {
            UpdateFinished?.Invoke();
        }

        private void OnLoadUpdate()
        {
            SetDataContext(_loadUpdateView, new LoadUpdateViewModel(_loadUpdateModel));
            CurrentView = _loadUpdateView;
        }

        /// <summary>
        /// Called from the background check thread, so CheckFinished, ViewChanged and the other
        /// events raised here fire off the UI thread. Example: with _canShowDialogAfterCheck false
        /// and true passed, the description view is set and DescriptionShowed fires; with false
        /// passed, UpdateFinished fires and the view stays unchanged.
        /// </summary>
        private void OnCheckUpdateFinished(bool isUpdateAvailable)
        {
            CheckFinished?.Invoke(isUpdateAvailable);

            if (isUpdateAvailable)
            {
                SetDataContext(_updateDescriptionView, new UpdateDescriptionViewModel(_updateDescriptionModel));
                CurrentView = _updateDescriptionView;

                if (!_canShowDialogAfterCheck)
                {
                    DescriptionShowed?.Invoke();
                }
            }
            else
            {
                if (_canShowDialogAfterCheck)
                {
                    SetDataContext(_updatedView, new UpdatedViewModel(_updatedModel));
                    CurrentView = _updatedView;
                }
                else
                {
                    OnUpdateFinished();
                }
            }
        }


        private void SetDataContext(FrameworkElement control, object viewModel)
        {
            // The lambda captures control and viewModel, and the assignment runs only when the
            // dispatcher processes the queued item.
            InvokeOnUIThread(() => control.DataContext = viewModel);
        }

        private static void InvokeOnUIThread(Action action, DispatcherPriority priority = DispatcherPriority.Background)
        {
            // BeginInvoke queues the action without waiting; when there is no Application.Current
            // or dispatcher, the action is dropped silently.
            Application.Current?.Dispatcher?.BeginInvoke(priority, action);
        }
    }
}
