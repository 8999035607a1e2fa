/*
 * Routes the toolbar's share actions to shared file commands and reports module changes to the
 * view layer. Export and SmugMug both execute and query commands held by the common command
 * mediator. Email checks the mediator's Email command for availability but is triggered by
 * publishing ShareByEmail with true. Each NavigationToModuleEvent, handled on the UI thread, is
 * passed unchanged to CurrentShareModeIsChangedAction.
 */
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Events.ShareEvents;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Prism.Events;
using System;

namespace Luminar.DAM.TopToolBar.Models
{
    public class ShareModesModel
    {
        /// <summary>
        /// Protected so derived classes can publish or subscribe through the same aggregator.
        /// </summary>
        protected readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Receives the view just navigated to; when nothing is attached the notification is
        /// dropped.
        /// </summary>
        public Action<NavigationToViewEnum> CurrentShareModeIsChangedAction;

        public ShareModesModel()
        {
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            Init();
        }

        public void ExportImage()
        {
            CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.Export.Execute();
        }

        public bool GetExportImageCanExecute()
        {
            return CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.Export.CanExecute();
        }

        public bool GetShareMailImageCanExecute()
        {
           return CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.Email.CanExecute();
        }

        /// <summary>
        /// Publishes an event instead of executing the mediator's Email command that
        /// GetShareMailImageCanExecute consults.
        /// </summary>
        public void ShareMail()
        {
			_eventAggregator.GetEvent<ShareByEmail>().Publish(true);
		}

        public bool GetShareSmugMugCanExecute()
        {
            return CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.SmugMug.CanExecute();
        }

        public void ShareSmugMug()
        {
            CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.SmugMug.Execute();
        }

        private void Init()
        {
            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModule, ThreadOption.UIThread);
        }

        private void OnNavigationToModule(NavigationToViewEnum view)
        {
            CurrentShareModeIsChangedAction?.Invoke(view);
        }
    }
}
