/*
 * Keeps the right panel in step with the main module. Panel choices arrive as
 * NavigationToModuleRightPanelEvent; the handler remembers each choice per context (Organizer in
 * _galleryRightPanelView, other modules in _sivRightPanelView), then swaps in the factory view and
 * raises CurrentViewChanged. When the main module changes, it republishes the remembered panel for
 * the new context, so each context keeps its last panel. Every change goes through the event
 * rather than setting the view directly, so the same handler records it.
 */
using System;
using System.Windows;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Settings;
using Luminar4.MainContent.Models.Factories;
using Prism.Events;
using Common.Infrastructure.Mediators;

namespace Luminar4.MainContent.Models
{
    public class RightPanelNavigationModel : IRightPanelNavigationModel
    {
        private IEventAggregator _eventAggregator;
        private FrameworkElement _currentView;
        private NavigationToViewRightPanelEnum _currentPanel;
        /// <summary>
        /// Has no initializer, so it starts at the enum's default value.
        /// </summary>
        private NavigationToViewRightPanelEnum _galleryRightPanelView;

        /// <summary>
        /// Modules other than the Organizer start on Develop.
        /// </summary>
        private NavigationToViewRightPanelEnum _sivRightPanelView = NavigationToViewRightPanelEnum.Develop;

        public event Action<object> CurrentViewChanged;
        private INodeManager _nodeManager;
        private NavigationFactory _navigationFactory;
        private readonly ICommonCommandMediatorContainer _mediatorContainer;

        public RightPanelNavigationModel(INodeManager nodeManager, NavigationFactory navigationFactory)
        {
            _nodeManager = nodeManager;
            _navigationFactory = navigationFactory;
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            _mediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();

            Init();
        }

        public bool IsDevelopMode
        {
            get
            { 
                return _currentPanel == NavigationToViewRightPanelEnum.Develop;
            }
        }

        private void Init()
        {
            _nodeManager.SelectedFolderDeleted += OnSelectedFolderDeleted;
            // Both handlers run on the UI thread.
            _eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>().Subscribe(OnNavigationToModuleRightPanelChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModuleEventChanged, ThreadOption.UIThread);
        }

        public bool IsCurrentMode(NavigationToViewRightPanelEnum mode)
        {
            return _currentPanel == mode;
        }

        private void OnNavigationToModuleEventChanged(NavigationToViewEnum navigationToViewEnum)
        {
            var rightPanelMode = navigationToViewEnum == NavigationToViewEnum.Organizer
                                     ? _galleryRightPanelView
                                     : _sivRightPanelView;
            SetView(rightPanelMode);
        }

        private void OnSelectedFolderDeleted()
        {
            SetDefaultView();
        }

        private void OnNavigationToModuleRightPanelChanged(NavigationToViewRightPanelEnum rightPanelMode)
        {
            if (IsInGallery())
            {
                // In the Organizer, choosing Develop is not stored as the gallery panel. It is
                // recorded for the other modules and runs the Open command, and SetCurrentView
                // below still shows the Develop view.
                if (rightPanelMode == NavigationToViewRightPanelEnum.Develop)
                {
                    _sivRightPanelView = NavigationToViewRightPanelEnum.Develop;
                    _mediatorContainer.FilesCommands.Open.Execute();
                }
                else
                {
                    _galleryRightPanelView = rightPanelMode;                    
                }
            }
            else
            {
                _sivRightPanelView = rightPanelMode;               
            }

            SetCurrentView(rightPanelMode);
        }

        public void SetSettingsView()
        {
            var navigationView = SettingsProvider.DAMSettings.SelectedRightPanelView;
            // Develop is not restored inside the Organizer; a saved Develop there becomes Import.
            if (IsInGallery() && navigationView == NavigationToViewRightPanelEnum.Develop)
            {
                navigationView = NavigationToViewRightPanelEnum.Import;
            }
            SetView(navigationView);
        }
        
        private void SetDefaultView()
        {
            SetView(NavigationToViewRightPanelEnum.Import);
        }

        private void SetView(NavigationToViewRightPanelEnum navigationRightPanelEnum)
        {
            // Publishing instead of calling SetCurrentView lets
            // OnNavigationToModuleRightPanelChanged record the choice per context.
            _eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>().Publish(navigationRightPanelEnum);
        }

        private void SetCurrentView(NavigationToViewRightPanelEnum rightPanelMode)
        {
            var requiredView = GetView(rightPanelMode);
            // When the factory returns the same instance, nothing happens: brush mode is not
            // exited, _currentPanel keeps its value and no event is raised.
            if (_currentView != requiredView)
            {
                if (rightPanelMode != NavigationToViewRightPanelEnum.Develop)
                {
                    // Moving to any panel other than Develop exits brush mode.
                    NavigationManager.Instance.ExitBrushMode();
                }

                _currentView = requiredView;
                _currentPanel = rightPanelMode;
                CurrentViewChanged?.Invoke(requiredView);
            }
        }

        private FrameworkElement GetView(NavigationToViewRightPanelEnum rightPanelMode)
        {
            return _navigationFactory.GetRightPanelView(rightPanelMode);
        }

        private static bool IsInGallery()
        {
            return NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Organizer);

        }
    }
}
