/*
 * Runs the batch-processing dialog as a small navigator. ShowBatch creates the window and its view
 * model, opens the Load page, blocks the main UI and shows the window modally, and CloseBatch
 * takes it all down again and publishes the matching UnblockUI. Pages ask to move by calling their
 * NavgateTo delegate, which is wired to the private NavgateTo dispatcher, so the pages choose the
 * next step themselves. Page view models are cached in fields and reused until CloseBatch, except
 * that entering Processing drops the Load and Settings pages.
 */
using System;
using Common.BatchProcessing.DataModels;
using Common.BatchProcessing.Enums;
using Common.BatchProcessing.ViewModels;
using Common.BatchProcessing.Views;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Logics;
using Common.Localizer.Helpers;
using Common.Plugin;
using Prism.Events;
using System.Windows;
using Unity;
using Common.Core.Interfaces.Filters;

namespace Common.BatchProcessing.Models
{
    public class NavigationModel
    {
        private LoadImagesViewModel _loadImagesViewModel;
        private SettingsViewModel _settingsViewModel;
        private ProcessingViewModel _processingViewModel;

        private BatchWindowViewModel _batchViewModel;
        private ProcessingWindow _window;

        private BatchErrorViewModel _errorViewModel;
        private BatchFinishViewModel _finishViewModel;
        private ErrorListViewModel _errorListViewModel;

        private readonly IEventAggregator _eventAggregator;
        private readonly IPathsProvider _pathsProvider;
        private readonly IFiltersInfo _filtersInfo;

        /// <summary>
        /// Does nothing while a batch window already exists. ShowDialog blocks until the window
        /// closes, so the lines after it run only once the batch session has ended.
        /// </summary>
        public void ShowBatch()
        {
            if (_window != null)
            {
                return;
            }

            _batchViewModel = new BatchWindowViewModel();
            _window = new ProcessingWindow {DataContext = _batchViewModel};

            
            BatchData data = new BatchData();

            NavgateTo(BatchNavigationEnum.Load, data);

            _window.Owner = Application.Current.MainWindow;

            _eventAggregator.GetEvent<BlockUI>().Publish();

            _window.ShowDialog();

            // A dialog the user closed, rather than CloseBatch, is closed down the same way.
            if (_window != null)
            {
                CloseBatch();
            }
        }

        /// <summary>
        /// Batch is offered only outside plugin mode, only with the FEATURE_BATCH permission
        /// enabled, and only while none of the listed editing, export, grading, slide show or film
        /// modules is current.
        /// </summary>
        public bool CanShowBatch()
        {
            bool canShow = !PluginManager.Instance.IsPluginMode && ApplicationHelper.Instance.IsEnabled(PermissionEnum.FEATURE_BATCH);
            NavigationToViewEnum currentModule = NavigationManager.Instance.GetCurrentModule();
            if (currentModule == NavigationToViewEnum.ImageAdjustmentModule || currentModule == NavigationToViewEnum.RawDevelopModule || currentModule == NavigationToViewEnum.ExportModule || currentModule == NavigationToViewEnum.ColorGradingModule || currentModule == NavigationToViewEnum.SlideShowModule || currentModule == NavigationToViewEnum.FilmModule)
            {
                canShow = false;
            }
            return canShow;
        }

        /// <summary>
        /// Clearing the page fields means the next ShowBatch builds every page afresh.
        /// </summary>
        public void CloseBatch()
        {
            // The page shown is told first, so that a running batch stops.
            _batchViewModel?.CurrentViewModel?.OnClose();

            _errorViewModel = null;
            _finishViewModel = null;
            _errorListViewModel = null;
            _loadImagesViewModel = null;
            _processingViewModel = null;
            _settingsViewModel = null;

            _window?.Close();
            _window = null;
            _batchViewModel = null;

            _eventAggregator.GetEvent<UnblockUI>().Publish();
        }

        /// <summary>
        /// InjectionConstructor tells Unity to use this constructor. The event aggregator is not
        /// injected; it is taken from the static EventContainer.
        /// </summary>
        [InjectionConstructor]
        public NavigationModel(IPathsProvider pathsProvider, IFiltersInfo filtersInfo)
        {
            _filtersInfo = filtersInfo;
            _pathsProvider = pathsProvider;
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
        }

        /// <summary>
        /// All six pages receive this method as their NavgateTo delegate, so every page move a page
        /// requests ends here. An enum value without a case throws NotImplementedException.
        /// </summary>
        private void NavgateTo(BatchNavigationEnum view, BatchData data)
        {
            switch (view)
            {
                case BatchNavigationEnum.Load:
                    NavigateToLoad(data);
                    break;
                case BatchNavigationEnum.Processing:
                    NavigateToProcessing(data);
                    break;
                case BatchNavigationEnum.Settings:
                    NavigateToSettings(data, _pathsProvider);
                    break;
                case BatchNavigationEnum.Error:
                    NavigateToError(data);
                    break;
                case BatchNavigationEnum.ErrorList:
                    NavigateToErrorList(data);
                    break;
                case BatchNavigationEnum.Finish:
                    NavigateToFinish(data);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        private void NavigateToLoad(BatchData data)
        {
            _batchViewModel.Title = TranslatorExtension.Translate("Load images to Batch");

            // The handler is attached only when the page is created, so a reused page is not
            // subscribed twice. A reused page gets the new data through OnNavigateTo instead.
            if (_loadImagesViewModel == null)
            {
                _loadImagesViewModel = new LoadImagesViewModel(data);
                _loadImagesViewModel.NavgateTo += NavgateTo;
            }
            else
            {
                _loadImagesViewModel.OnNavigateTo(data);
            }

            _batchViewModel.CurrentViewModel = _loadImagesViewModel;
        }

        private void NavigateToSettings(BatchData data, IPathsProvider pathsProvider)
        {
            _batchViewModel.Title = TranslatorExtension.Translate("Batch Settings");

            if (_settingsViewModel == null)
            {
                _settingsViewModel = new SettingsViewModel(data, pathsProvider.GetAppSettingsFolder());
                _settingsViewModel.NavgateTo += NavgateTo;
            }
            else
            {
                _settingsViewModel.OnNavigateTo(data);
            }

            _batchViewModel.CurrentViewModel = _settingsViewModel;
        }

        private void NavigateToProcessing(BatchData data)
        {
            _batchViewModel.Title = TranslatorExtension.Translate("Batch Processing");
            // Because the Load and Settings pages are dropped here, going back to them after
            // processing creates new instances from the data passed at that point.
            _settingsViewModel = null;
            _loadImagesViewModel = null;

            if (_processingViewModel == null)
            {
                _processingViewModel = new ProcessingViewModel(data, _filtersInfo);
                _processingViewModel.NavgateTo += NavgateTo;
            }
            else
            {
                _processingViewModel.OnNavigateTo(data);
            }

            _batchViewModel.CurrentViewModel = _processingViewModel;
            // StartProcessing is called on every visit, including when an existing page is reused.
            _processingViewModel.StartProcessing();
        }

        private void NavigateToError(BatchData data)
        {
            // The page is created once per session and reused after that. A reused page keeps the
            // data it was created with, because the data passed here is not handed to it. The
            // delegate is assigned with =, which replaces any earlier handler instead of adding
            // one.
            _batchViewModel.CurrentViewModel = _errorViewModel ?? (_errorViewModel = new BatchErrorViewModel(data));
            _batchViewModel.CurrentViewModel.NavgateTo = NavgateTo;
        }

        private void NavigateToFinish(BatchData data)
        {
            _batchViewModel.CurrentViewModel = _finishViewModel ?? (_finishViewModel = new BatchFinishViewModel(data));
            _batchViewModel.CurrentViewModel.NavgateTo = NavgateTo;
        }

        private void NavigateToErrorList(BatchData data)
        {
            _batchViewModel.CurrentViewModel = _errorListViewModel ?? (_errorListViewModel = new ErrorListViewModel(data));
            _batchViewModel.CurrentViewModel.NavgateTo = NavgateTo;
        }
    }
}
