/*
 * Connects a crop panel to the shared CropImageModel in both directions. Mode and rotation
 * requests go straight to that model. Confirmed mode changes come back as CropModeChangedEvent
 * from the app-wide event aggregator and are handed to the CropModeChanged callback on the UI
 * thread.
 */
using Common.Crop.Models;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Events.CropEvents;
using Common.Infrastructure.Logics;
using Prism.Events;

namespace Luminar.Instruments.Models
{
    public class CropModeModel
    {
        private readonly CropImageModel _cropImageModel;
        protected readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// This is a plain delegate field, not an event, so assigning it replaces any earlier
        /// handler, and changes that arrive while it is null are dropped.
        /// </summary>
        public System.Action<CropMode> CropModeChanged;

        public CropModeModel(CropImageModel cropImageModel)
        {
            _cropImageModel = cropImageModel;
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            Init();
        }

        public void CropModeChanging(CropMode cropMode)
        {
            _cropImageModel.RaiseCropModeChangingEvent(cropMode);
        }

        public void RotateCrop()
        {
            _cropImageModel.RaiseRotateCrop();
        }

        private void Init()
        {
            _eventAggregator.GetEvent<CropModeChangedEvent>()
                            .Subscribe(OnCropModeChangedEvent, ThreadOption.UIThread, false);
        }

        private void OnCropModeChangedEvent(CropMode cropMode)
        {
            CropModeChanged?.Invoke(cropMode);
        }
    }
}
