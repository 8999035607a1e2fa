using System.Drawing;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Infrastructure.Events;
using Common.Infrastructure.Logics;
using Prism.Events;
using EventContainer = Common.Infrastructure.Logics.EventContainer;

namespace Common.Core.Services
{
    /// <summary>
    /// Passes picker position and update calls through to PickerManager; the layers manager and
    /// event aggregator are stored but not used here.
    /// </summary>
    public class PickerService
    {
        private readonly PickerManager _pickerManager;
        private readonly ILayersManager _layersManager;
        private readonly IEventAggregator _eventAggregator;

        public PickerService(PickerManager pickerManager, ILayersManager layersManager)
        {
            _pickerManager = pickerManager;
            _layersManager = layersManager;
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
        }

        public void UpdatePickerPosition(IImageDocument document, Point pixelPosition)
        {
            _pickerManager.UpdatePickerPosition(document, pixelPosition);
        }

        public Task<bool> StartUpdateAsync(IImageDocument document)
        {
            return _pickerManager.StartUpdateAsync(document);
        }

        public void StopUpdate(IImageDocument document)
        {         
            _pickerManager.StopUpdate(document);
        }
    }
}
