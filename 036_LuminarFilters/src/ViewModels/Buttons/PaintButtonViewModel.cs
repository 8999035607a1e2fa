/*
 * Base for toggle buttons that open a paint view: checking navigates to the view, starts painting
 * and listens for Escape, while unchecking navigates back and stops listening. Both directions go
 * through FilterModel.RecordEditAction as mirrored pairs of CheckAsync and UncheckAsync. The
 * checked state is recomputed from NavigationManager's current module rather than kept on its own,
 * and UI-thread subscriptions to layer and navigation events keep it in step when the module or
 * layer changes elsewhere. Subclasses supply StartPaint and the Escape handler and may redirect
 * the target view.
 */
using System;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Core.Models.History;
using Common.Infrastructure;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Logics;
using Prism.Events;
using System.Windows.Input;
using System.Threading.Tasks;
using Common.UI.Events.KeyDownEvents;
using Luminar.Filters.Models;

namespace Luminar.Filters.ViewModels.Buttons
{
    public abstract class PaintButtonViewModel : CheckButtonViewModel
    {
        private readonly IImageOperationManager _imageOperationManager;
        private SubscriptionToken _escapeKeyEventSubscription;
        /// <summary>
        /// Target module; not readonly because SetPaintViewType can retarget it after construction.
        /// </summary>
        private NavigationToViewEnum _paintViewType;

        protected abstract void StartPaint();

        protected abstract void OnEscapeKeyDownEvent(KeyEventArgs e);

        protected IEventAggregator EventAggregator { get; }
        protected FilterModel FilterModel { get; }

        protected PaintButtonViewModel(
            FilterModel filterModel, 
            string buttonText, 
            NavigationToViewEnum paintViewType,
            IImageOperationManager imageOperationManager) :
            base (buttonText)
        {
            FilterModel = filterModel;
            _paintViewType = paintViewType;
            _imageOperationManager = imageOperationManager;

            // Starts checked if the app is already in this paint view when the button is created.
            IsChecked = GetStartPaintChecked();

            EventAggregator = EventContainer.EventInstance.EventAggregator;

            EventAggregator.GetEvent<CurrentLayerChanged>().Subscribe(OnCurrentLayerChanged, ThreadOption.UIThread);
            EventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModuleChanged, ThreadOption.UIThread);
        }

        protected virtual NavigationToViewEnum GetNavigationMode()
        {
            return _paintViewType;
        }
        protected virtual bool IsCurrentPaintMode()
        {
            return NavigationManager.Instance.IsCurrentModule(GetNavigationMode());
        }
        public virtual void Uncheck()
        {
            UncheckButton();
        }

        protected override void CheckCommandExecute()
        {
            // Decides by the navigation state, not by IsChecked, so a stale IsChecked cannot make
            // the click go the wrong way.
            if (GetStartPaintChecked())
            {
                Uncheck();
            }
            else
            {
                Check();
            }
        }

        protected void SetPaintViewType(NavigationToViewEnum navigationToView)
        {
            _paintViewType = navigationToView;
        }

        private void Check()
        {
            FilterModel.CreateEditIfNeed();
            // Recorded with CheckAsync first and UncheckAsync second; UncheckButton passes the
            // reverse pair.
            FilterModel.RecordEditAction(CheckAsync, UncheckAsync);
        }

        private void UncheckButton()
        {
            FilterModel.RecordEditAction(UncheckAsync, CheckAsync);
        }

        protected async Task UncheckAsync()
        {
            // Navigates back only while this view is current, so unchecking after the user already
            // left does not pull them out of another module.
            if (IsCurrentPaintMode())
            {
                await NavigationManager.Instance.NavigateToPreviousModuleAsync();
            }

            UnSubscribeSpaceEvent();

            IsChecked = GetStartPaintChecked();
        }

        protected async Task CheckAsync()
        {
            // Escape is subscribed before navigation so the handler is in place once the paint
            // view opens.
            SubscribeSpaceEvent();

            await NavigationManager.Instance.NavigateToModuleAsync(GetNavigationMode()).FreeContext();

            StartPaint();

            IsChecked = GetStartPaintChecked();
        }

        private bool GetStartPaintChecked()
        {
            return NavigationManager.Instance.IsCurrentModule(GetNavigationMode());
        }
        private void OnCurrentLayerChanged(ILayer layer)
        {
            // A layer switch unchecks the button without navigating.
            IsChecked = false;
        }

        private void OnNavigationToModuleChanged(NavigationToViewEnum view)
        {
            IsChecked = view == GetNavigationMode();
        }

        private void SubscribeSpaceEvent()
        {
            _escapeKeyEventSubscription = EventAggregator.GetEvent<EscapeKeyDownEvent>().Subscribe(OnEscapeKeyDownEvent, ThreadOption.UIThread);
        }
        private void UnSubscribeSpaceEvent()
        {
            EventAggregator.GetEvent<EscapeKeyDownEvent>().Unsubscribe(_escapeKeyEventSubscription);
        }
    }
}
