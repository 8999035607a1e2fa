/*
 * Bridges Prism events to its owner through two callback delegates. The constructor takes the
 * shared event aggregator and subscribes to the enable-changed and action-selected events on the
 * UI thread. A published control that is a UserControl is forwarded to ShowPopup. Every action
 * selection calls ActionSelected, and its flag is ignored.
 */
using Common.Infrastructure.Events.PopupEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics;
using Common.MVVM.Extensions;
using Prism.Events;
using System;
using System.Windows.Controls;

namespace Common.BlurPopup.Models
{
    public class BlurPopupModel
    {
        protected readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Both delegates are assigned by the owner after construction. Events that arrive before
        /// that find them null and are dropped by the null-conditional invoke.
        /// </summary>
        public Action<UserControl> ShowPopup;

        public Action ActionSelected;

        public BlurPopupModel()
        {
            _eventAggregator = EventContainer.EventInstance.EventAggregator;

            Init();
        }

        /// <summary>
        /// Publishes the enable-changed event with null. This model's own handler ignores that
        /// payload, because null is not a UserControl.
        /// </summary>
        public void ClosedPopupEvent()
        {
            _eventAggregator.GetEvent<PopupEnableChangedEvent>().Publish(null);
        }

        private void Init()
        {
            // Because keepSubscriberReferenceAlive is false, Prism holds these handlers weakly.
            // The subscriptions stay active only while something, such as the view model's _model
            // field, keeps this model referenced.
            _eventAggregator.GetEvent<PopupEnableChangedEvent>().Subscribe(OnPopupEnableChangedEvent, ThreadOption.UIThread, false);
            _eventAggregator.GetEvent<PopupActionSelectedEvent>().Subscribe(OnActionSelectedEvent, ThreadOption.UIThread, false);
        }

        private void OnPopupEnableChangedEvent(IEffectPopupControl control)
        {
            //활성화 처리
            if(control is UserControl _control)
            {
                RaiseUIEnabledChanged(_control);
            }
        }

        private void RaiseUIEnabledChanged(UserControl control)
        {
            ShowPopup?.Invoke(control);
        }

        private void OnActionSelectedEvent(bool isActionSelected)
        {
            ActionSelected?.Invoke();
        }        
    }
}
