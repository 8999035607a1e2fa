/*
 * Window-level view model: it owns the UpdateModel and mirrors its current screen into the
 * bindable CurrentView. It relays the model's finish, description-shown and check-result actions
 * to the window. SetDialogState must be called before any screen appears.
 */
using System;
using System.Linq.Expressions;

using Common.MVVM;
using Common.Update.Models;
using Common.Update.Helpers;
using System.Windows;
using Common.Update.ViewModels;
using Common.Update.Views;
using Common.Update.Interfaces;
using System.Windows.Threading;

namespace Common.Update.ViewModels
{
    public class UpdateViewModel : ObservableItem
    {
        private object _currentView;
        private readonly UpdateModel _updateModel;

        public Action UpdateFinished;
        public Action DescriptionShowed;
        public Action<bool> CheckFinished;

        public object CurrentView
        {
            get => _currentView;
            set
            {
                _currentView = value;
                RaisePropertyChanged(() => CurrentView);
            }
        }

        public UpdateViewModel()
        {
            _updateModel = new UpdateModel();
            _updateModel.UpdateFinished += OnUpdateFinished;
            _updateModel.ViewChanged += OnViewChanged;
            _updateModel.DescriptionShowed += OnDescriptionShowed;
            // Relayed unchanged: true means a newer version is available.
            _updateModel.CheckFinished += isUpdateAvailable => CheckFinished?.Invoke(isUpdateAvailable);
        }

        public void SetDialogState(bool canShowDialogAfterCheck)
        {
            _updateModel.SetDialogState(canShowDialogAfterCheck);
        }

        private void UpdateCurrentView()
        {
            // Pulls the model's screen on each ViewChanged, on whatever thread changed the view.
            CurrentView = _updateModel.GetCurrentView();
        }

        private void OnViewChanged()
        {
            UpdateCurrentView();
        }

        private void OnUpdateFinished()
        {
            UpdateFinished?.Invoke();
        }

        private void OnDescriptionShowed()
        {
            DescriptionShowed?.Invoke();
        }
    }
}
