/*
 * Backs the main editing area. It builds a MainContentModel over the given DAMContainer and turns
 * that model's color, panel-visibility and load-state events into bindable properties. It does the
 * same for the center and right-panel views reported by two navigation models resolved from
 * IOContainer. Each property setter stores and notifies only when the value differs. When the
 * model reports a failed image load, a failed processing step or a failed history load, a modal
 * ReloadImageDialog is shown. Its buttons call back into this class to undo steps, move the image
 * to trash or close through the navigation model.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Common.Core.Interfaces;
using Common.Infrastructure;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.ViewModels;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Variables;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Plugin;
using Common.Web.Helpers;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Search.ViewModels;
using Luminar4.MainContent.Models;
using Luminar4.MainContent.Views;
using Luminar4.Onboarding.ViewModels;
using Unity;

namespace Luminar4.MainContent.ViewModels
    {
    public class MainContentViewModel : ObservableItem
        {
        #region PrivateVariables

        /// <summary>
        /// Container passed in by the caller; the model is built over it and the search view model
        /// takes its SearchManager.
        /// </summary>
        private DAMContainer _container;
        /// <summary>
        /// Owns image loading and panel state; every color, visibility, load-state and failure
        /// event it raises is subscribed to in Init.
        /// </summary>
        private MainContentModel _model;
        private INavigationModel _navigationModel;
        private IRightPanelNavigationModel _rightPanelNavigationModel;
        private ITopToolbarViewModel _topToolbarViewModel;
        private SearchViewModel _searchViewModel;
        /// <summary>
        /// Fed from the navigation model's CurrentViewChanged event through OnCurrentViewChanged.
        /// </summary>
        private object _currentView;
        private object _rightPanelCurrentView;
        /// <summary>
        /// Data context for the left panel, fed by the navigation model's
        /// CurrentLeftPanelViewModelChanged event.
        /// </summary>
        private object _stripeViewModel;
        private bool _isToolBarShow;
        private bool _leftPanelIsVisible;
        private bool _rightPanelIsVisible;
        private bool _presetsListIsVisible;
        private bool _filtersPanelIsVisible;
        private bool _imageAttributesPanelVisible;
        /// <summary>
        /// Starts true so the image can be manipulated before the first load-state or right-panel
        /// event arrives; after that, UpdateIsManipulationEnabled recomputes it.
        /// </summary>
        private bool _isManipulationEnabled = true;
        /// <summary>
        /// Copied from PluginHelper once in Init and read by the ImageAttributesPanelVisible
        /// getter.
        /// </summary>
        private bool _isPluginMode = false;
        private bool _isOnboardingVisible = false;
        private SolidColorBrush _backgroundColor;
        private OnboardingMainViewModel _onboardingMainViewModel;

        #endregion

        #region Properties
        public object CurrentView
            {
            get => _currentView;
            set
                {
                if (_currentView != value)
                    {
                    _currentView = value;
                    RaisePropertyChanged();
                    }
                }
            }

        public object RightPanelCurrentView
            {
            get => _rightPanelCurrentView;
            set
                {
                if (_rightPanelCurrentView != value)
                    {
                    _rightPanelCurrentView = value;
                    RaisePropertyChanged();
                    }
                }
            }

        public OnboardingMainViewModel OnboardingMainViewModel
            {
            get => _onboardingMainViewModel;
            set
                {
                if (_onboardingMainViewModel != value)
                    {
                    _onboardingMainViewModel = value;
                    RaisePropertyChanged();
                    }
                }
            }
        public object StripeViewModel
            {
            get => _stripeViewModel;
            set
                {
                if (_stripeViewModel != value)
                    {
                    _stripeViewModel = value;
                    RaisePropertyChanged();
                    }
                }
            }


        public bool LeftPanelIsVisible
            {
            get => _leftPanelIsVisible;
            set
                {
                if (_leftPanelIsVisible != value)
                    {
                    _leftPanelIsVisible = value;
                    RaisePropertyChanged();
                    }
                }
            }

        public bool RightPanelIsVisible
            {
            get => _rightPanelIsVisible;
            set
                {
                if (_rightPanelIsVisible != value)
                    {
                    _rightPanelIsVisible = value;
                    RaisePropertyChanged();
                    }
                }
            }
        public bool PresetsListIsVisible
            {
            get => _presetsListIsVisible;
            set
                {
                if (_presetsListIsVisible != value)
                    {
                    _presetsListIsVisible = value;
                    RaisePropertyChanged();
                    }
                }
            }

        public bool FiltersPanelIsVisible
            {
            get => _filtersPanelIsVisible;
            set
                {
                if (_filtersPanelIsVisible != value)
                    {
                    _filtersPanelIsVisible = value;
                    RaisePropertyChanged();
                    }
                }
            }

        /// <summary>
        /// Reads false in plugin mode whatever flag is stored; the setter compares against the
        /// stored flag, not the combined result. Example: stored true with plugin mode on reads
        /// false, and setting true again raises no notification.
        /// </summary>
        public bool ImageAttributesPanelVisible
            {
            get => _imageAttributesPanelVisible && !_isPluginMode;
            set
                {
                if (_imageAttributesPanelVisible != value)
                    {
                    _imageAttributesPanelVisible = value;
                    RaisePropertyChanged();
                    }
                }
            }

        public bool IsToolBarShow
            {
            get => _isToolBarShow;
            set
                {
                if (_isToolBarShow != value)
                    {
                    _isToolBarShow = value;
                    RaisePropertyChanged();
                    }
                }
            }

        public bool IsManipulationEnabled
            {
            get => _isManipulationEnabled;
            set
                {
                if (_isManipulationEnabled != value)
                    {
                    _isManipulationEnabled = value;
                    RaisePropertyChanged();
                    }
                }
            }

        public bool IsOnboardingVisible
            {
            get => _isOnboardingVisible;
            set
                {
                if (_isOnboardingVisible != value)
                    {
                    _isOnboardingVisible = value;
                    RaisePropertyChanged();
                    }
                }
            }
                       

        public ITopToolbarViewModel TopToolbarViewModel
            {
            get => _topToolbarViewModel;
            set
                {
                if (_topToolbarViewModel != value)
                    {
                    _topToolbarViewModel = value;
                    RaisePropertyChanged();
                    }
                }
            }

        public SearchViewModel SearchViewModel
            {
            get => _searchViewModel;
            set
                {
                // The object cast makes this a reference comparison, so only a different instance
                // triggers notification.
                if ((object)_searchViewModel != value)
                    {
                    _searchViewModel = value;
                    RaisePropertyChanged();
                    }
                }
            }
        public SolidColorBrush BackgroundColor
            {
            get => _backgroundColor;
            set
                {
                if (_backgroundColor != value)
                    {
                    _backgroundColor = value;
                    RaisePropertyChanged();
                    }
                }
            }
        #endregion

        #region Constructor

        /// <summary>
        /// All setup happens in Init, so every subscription and resolved service exists before any
        /// public method is called.
        /// </summary>
        public MainContentViewModel(DAMContainer container)
            {
            Init(container);
            }

        #endregion

        /// <summary>
        /// Order matters here. The model is subscribed before GetSelectedColor seeds
        /// BackgroundColor, so any later color change arrives through OnBackgroundColorChanged. The
        /// navigation models resolved below are used later by SetActivatedView, the dialog actions
        /// and UpdateIsManipulationEnabled, so those calls assume this method has run.
        /// </summary>
        private void Init(DAMContainer container)
            {
            _container = container;
            var imageCropSelector = IOContainer.Instance.Resolve<ICropSelector>();
            _model = new MainContentModel(_container, imageCropSelector);

            _model.BackgroundColorChanged += OnBackgroundColorChanged;
            _model.PresetsPanelVisibilityChanged += OnPresetsPanelVisibilityChanged;
            _model.RightPanelVisibilityChanged += OnRightPanelVisibilityChanged;
            _model.LeftPanelVisibilityChanged += OnLeftPanelVisibilityChanged;
            _model.FiltersPanelVisibilityChanged += OnFiltersPanelVisibilityChanged;
            _model.ImageAttributesPanelVisibilityChanged += OnImageAttributesPanelVisibilityChanged;
            _model.ImageLoadStateChanged += OnImageLoadStateChanged;
            _model.ImageProcessingOperationFailed += OnImageProcessingOperationFailed;
            // History load failures reuse the processing-failure handler, so they get the same
            // four recovery choices, including undo and clear history.
            _model.HistoryLoadFailed += OnImageProcessingOperationFailed;
            _model.ImageLoadFailed += OnImageLoadFailed;
            // Initial color; later changes come through the BackgroundColorChanged event
            // subscribed above.
            BackgroundColor = _model.GetSelectedColor();

            _navigationModel = IOContainer.Instance.Resolve<INavigationModel>();
            _navigationModel.CurrentViewChanged += OnCurrentViewChanged;
            _navigationModel.CurrentLeftPanelViewModelChanged += OnCurrentLeftPanelViewModelChanged;

            TopToolbarViewModel = IOContainer.Instance.Resolve<ITopToolbarViewModel>();

            _rightPanelNavigationModel = IOContainer.Instance.Resolve<IRightPanelNavigationModel>();
            _rightPanelNavigationModel.CurrentViewChanged += OnRightPanelCurrentViewChanged;

            _isPluginMode = PluginHelper.Instance.IsPluginMode;

            // Built last, from the container's search manager.
            SearchViewModel = new SearchViewModel(_container.SearchManager);
            }

        /// <summary>
        /// Used for the first activation. It runs the normal activation, then sends the view mode
        /// selected in DAMSettings as a develop-mode analytics event.
        /// </summary>
        public void SetFirstActivatedView()
            {
            SetActivatedView();
            Analytics.SendAsync(AnalyticsEventsEnum.DEVELOP_MODE, SettingsProvider.DAMSettings.SelectedViewMode);
            }

        /// <summary>
        /// Resets the right panel to its settings view. It then notifies PresetsListIsVisible so
        /// bindings re-read the current value even though no setter ran. Finally it asks the
        /// navigation model for its first view and a tutorial notification. The null-conditional
        /// calls skip any step whose navigation model is null.
        /// </summary>
        public void SetActivatedView()
            {
            _rightPanelNavigationModel?.SetSettingsView();
            RaisePropertyChanged(nameof(PresetsListIsVisible));
            _navigationModel?.SetFirstActivatedView();
            _navigationModel?.ShowTutorialNotification();
            }

        public void CheckAppArgs()
            {
            _model.CheckAppArgs();
            }

        /// <summary>
        /// Returns the navigation model's trial-view task so the caller can await it.
        /// </summary>
        public Task SetFirstViewLicenseAsync()
            {
            return _navigationModel.ShowTrialViewAsync();
            }

        /// <summary>
        /// Skipped in plugin mode, so no image is restored from settings there; the check reads
        /// PluginHelper directly rather than the cached flag.
        /// </summary>
        public void LoadImageFromSettings()
            {
            if (!PluginHelper.Instance.IsPluginMode)
                _model.Loader.LoadImageFromSetting();
            }

        /// <summary>
        /// Load failures offer only two choices, trash or close. No undo action is supplied, so the
        /// dialog view model marks move-to-trash as the default. ShowDialog blocks until the dialog
        /// closes.
        /// </summary>
        private void OnImageLoadFailed(IPropagateExceptionEventArgs<IDAMImageModel> args)
            {
            var dialog = new ReloadImageDialog
                {
                Owner = Application.Current.MainWindow,
                DataContext = new ReloadImageDialogViewModel(args,
                                                             new Dictionary<Luminar.MainContent.Enums.ReloadDialogResultEnum, (string, Action<IDAMImageModel>)>
                                                                 {
                                                                 {
                                                                 Luminar.MainContent.Enums.ReloadDialogResultEnum.MoveImageToTrash,
                                                                 ("Move to trash".Translate(), MoveImageToTrash)
                                                                 },
                                                                 {
                                                                 Luminar.MainContent.Enums.ReloadDialogResultEnum.CloseApp,
                                                                 ("Close <AppName>".Translate(), CloseApplication)
                                                                 }
                                                                 })
                };
            dialog.ShowDialog();
            }

        /// <summary>
        /// Processing and history failures offer all four choices. Each label is translated here
        /// and is paired with a handler in this class, which receives the failed image's model.
        /// </summary>
        private void OnImageProcessingOperationFailed(IPropagateExceptionEventArgs<IDAMImageModel> args)
            {
            var dialog = new ReloadImageDialog
                {
                Owner = Application.Current.MainWindow,
                DataContext = new ReloadImageDialogViewModel(args,
                                                             new Dictionary<Luminar.MainContent.Enums.ReloadDialogResultEnum, (string, Action<IDAMImageModel>)>
                                                                 {
                                                                 {
                                                                 Luminar.MainContent.Enums.ReloadDialogResultEnum.RemoveCurrentState,
                                                                 ("Undo last step".Translate(), RemoveLastStepAndReload)
                                                                 },
                                                                 {
                                                                 Luminar.MainContent.Enums.ReloadDialogResultEnum.RemoveAllStates,
                                                                 ("Clear image history".Translate(), RemoveAllStepsAndReload)
                                                                 },
                                                                 {
                                                                 Luminar.MainContent.Enums.ReloadDialogResultEnum.MoveImageToTrash,
                                                                 ("Move to trash".Translate(), MoveImageToTrash)
                                                                 },
                                                                 {
                                                                 Luminar.MainContent.Enums.ReloadDialogResultEnum.CloseApp,
                                                                 ("Close <AppName>".Translate(), CloseApplication)
                                                                 }
                                                                 })
                };
            dialog.ShowDialog();
            }

        /// <summary>
        /// If the model cannot reload after dropping the last step, the view is closed through the
        /// navigation model instead, the same effect as the close choice.
        /// </summary>
        private void RemoveLastStepAndReload(IDAMImageModel model)
            {
            var reloaded = _model.RemoveLastStepAndReload(model);
            if (!reloaded)
                _navigationModel.Close();
            }

        /// <summary>
        /// Same fallback as for the single step: when the reload after clearing all history fails,
        /// the navigation model closes.
        /// </summary>
        private void RemoveAllStepsAndReload(IDAMImageModel model)
            {
            var reloaded = _model.RemoveAllImageHistoryAndReload(model);
            if (!reloaded)
                _navigationModel.Close();
            }

        /// <summary>
        /// The model argument is not used; the mediator's MoveToTrash attributes command is
        /// executed with no parameter.
        /// </summary>
        private void MoveImageToTrash(IDAMImageModel model)
            {
            CommandMediatorContainer.Instance
                                    .GetMediator<IDAMCommandMediatorContainer>()
                                    .AttributesCommands
                                    .MoveToTrash
                                    .Execute();
            }

        /// <summary>
        /// The model argument is not used; closing goes through the navigation model.
        /// </summary>
        private void CloseApplication(IDAMImageModel model)
            {
            _navigationModel.Close();
            }

        private void OnBackgroundColorChanged(SolidColorBrush color)
            {
            BackgroundColor = color;
            }

        /// <summary>
        /// Both derived states depend on the model's load state, so both are refreshed each time it
        /// changes.
        /// </summary>
        private void OnImageLoadStateChanged()
            {
            UpdateIsManipulationEnabled();
            ChangeStripeVisibility();
            }

        /// <summary>
        /// Only a preview load state triggers the navigation model's panel-visibility update; in
        /// other states the panels are left as they are.
        /// </summary>
        private void ChangeStripeVisibility()
            {
            if (_model.IsPreviewLoadState)
                _navigationModel.ChangePanelVisibilityOnModuleChanged();
            }

        /// <summary>
        /// IsDevelopMode is read from the same right-panel navigation model, so manipulation is
        /// recomputed after each switch of the right-panel view.
        /// </summary>
        private void OnRightPanelCurrentViewChanged(object currentView)
            {
            RightPanelCurrentView = currentView;
            UpdateIsManipulationEnabled();
            }

        private void OnCurrentLeftPanelViewModelChanged(object leftPanelDataContext)
            {
            StripeViewModel = leftPanelDataContext;
            }

        private void OnCurrentViewChanged(object currentView)
            {
            CurrentView = currentView;
            }

        private void OnFiltersPanelVisibilityChanged(bool isVisible)
            {
            FiltersPanelIsVisible = isVisible;
            }

        private void OnPresetsPanelVisibilityChanged(bool isVisible)
            {
            PresetsListIsVisible = isVisible;
            }

        private void OnRightPanelVisibilityChanged(bool isVisible)
            {
            RightPanelIsVisible = isVisible;
            }

        private void OnLeftPanelVisibilityChanged(bool isVisible)
            {
            LeftPanelIsVisible = isVisible;
            }

        private void OnImageAttributesPanelVisibilityChanged(bool isVisible)
            {
            ImageAttributesPanelVisible = isVisible;
            }

        /// <summary>
        /// Manipulation is disabled only when the right panel is in develop mode and the image is
        /// in a preview load state. Example: develop true and preview true gives !true || !true =
        /// false. Develop true and preview false gives true. Develop false gives true whatever the
        /// load state.
        /// </summary>
        private void UpdateIsManipulationEnabled()
            {
            IsManipulationEnabled = !_rightPanelNavigationModel.IsDevelopMode || !_model.IsPreviewLoadState;
            }
        }
    }
