/*
 * Relays crop toolbar traffic over the Prism event aggregator. Each public method publishes one
 * event with its argument. The constructor subscribes five handlers that pass incoming values to
 * whichever delegate field is set when the event arrives. Nothing is buffered, so a value
 * published before a field is assigned is lost.
 */
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Events.CropEvents;
using Common.Infrastructure.Logics;
using Prism.Events;
using System;

namespace Common.Crop.Models
{
    /// <summary>
    /// Links the crop toolbar to the event aggregator, the other way round from CropImageModel:
    /// the toolbar's requests go out as "Changing" events, and the "Changed" events that the crop
    /// view publishes come back in through the delegate fields.
    /// </summary>
    public class CropToolbarModel
    {
        protected readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// These are public fields, not events: the owner assigns them, and each new assignment
        /// replaces the previous handler.
        /// </summary>
        public Action<double> AngleChanged;

        public Action<CropMode> CropModeChanged;

        public Action<int> CropWidthChanged;

        public Action<int> CropHeightChanged;

        public Action<bool> CropEnabledChanged;

        public Action PopupClosed;

        public Action<bool> CropIsGoldenRatioChanged;

        public CropToolbarModel()
        {
            // Publishers and subscribers elsewhere that go through the same static EventContainer
            // reach these events.
            _eventAggregator = EventContainer.EventInstance.EventAggregator;

            // Every handler runs on the UI thread, because the delegates they call update bound
            // toolbar state.
            _eventAggregator.GetEvent<CropModeChangedEvent>().Subscribe(mode => CropModeChanged?.Invoke(mode), ThreadOption.UIThread);
            // Each lambda reads its field when the event arrives, so a later reassignment needs no
            // new subscription, and a null field makes the event a no-op.
            _eventAggregator.GetEvent<CropAngleChangedEvent>().Subscribe(angle => AngleChanged?.Invoke(angle), ThreadOption.UIThread);
            _eventAggregator.GetEvent<CropWidthChangedEvent>().Subscribe(width => CropWidthChanged?.Invoke(width), ThreadOption.UIThread);
            _eventAggregator.GetEvent<CropHeightChangedEvent>().Subscribe(height => CropHeightChanged?.Invoke(height), ThreadOption.UIThread);
            _eventAggregator.GetEvent<CropIsGoldenRatioChangedEvent>().Subscribe(isGoldenRatio => CropIsGoldenRatioChanged?.Invoke(isGoldenRatio), ThreadOption.UIThread);
        }

        public void CropModeChanging(CropMode cropMode)
        {
            _eventAggregator.GetEvent<CropModeChangingEvent>().Publish(cropMode);
        }

        public void AngleChanging(double angle)
        {
            _eventAggregator.GetEvent<CropAngleChangingEvent>().Publish(angle);
        }

        /// <summary>
        /// This is published separately from the manipulation event below; the toolbar view sends
        /// both, in this order, when a drag starts and ends.
        /// </summary>
        public void IsAngleChanging(bool isChanging)
        {
            _eventAggregator.GetEvent<CropAngleIsChangingEvent>().Publish(isChanging);
        }

        public void CropAngleManipulationChanged(bool isManipulate)
        {
            _eventAggregator.GetEvent<CropAngleManipulationEvent>().Publish(isManipulate);
        }

        public void CropWidthChanging(int width)
        {
            _eventAggregator.GetEvent<CropWidthChangingEvent>().Publish(width);
        }

        public void CropHeightChanging(int height)
        {
            _eventAggregator.GetEvent<CropHeightChangingEvent>().Publish(height);
        }

        public void CropIsGoldenRatioChanging(bool isGoldenRatio)
        {
            _eventAggregator.GetEvent<CropIsGoldenRatioChangingEvent>().Publish(isGoldenRatio);
        }

        public void CropReset()
        {
            // The payload is always true and carries no other data.
            _eventAggregator.GetEvent<CropResetEvent>().Publish(true);
        }
    }
}
