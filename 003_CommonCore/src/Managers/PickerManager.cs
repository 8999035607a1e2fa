using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Models.Picker;
using Common.Infrastructure.Events.PickerEvents;
using Common.Infrastructure.Logics;
using Prism.Events;
using MiplWrapper;
using EventContainer = Common.Infrastructure.Logics.EventContainer;

namespace Common.Core.Managers
{
    public class PickerManager : IDisposable
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly PickerUpdateModel _pickerUpdateModel;

        /// <summary>
        /// Создание класса PickerManager
        /// </summary>
        /// <param name="processingSettings">настройки процессинга</param>
        public PickerManager(ProcessingSettings processingSettings)
        {
            // A null argument throws ArgumentException, not ArgumentNullException.
            var settings = processingSettings ?? throw new ArgumentException(@"ProcessingSettings is null", nameof(processingSettings));
            _eventAggregator = EventContainer.EventInstance.EventAggregator;

            _pickerUpdateModel = new PickerUpdateModel(settings);
            // Matrix changes are forwarded as PreviewMatrixDataChanged events, so subscribers
            // never hold a reference to the model.
            _pickerUpdateModel.PreviewMatrixDataChanged = OnPreviewMatrixDataChanged;
        }

		/// <summary>
		/// Обновление позиции Picker. 
		/// В координатах на оригинальном изображении (пикселях)
		/// </summary>
		/// <param name="document">активный документ</param>
		/// <param name="pixelPosition">координаты точки</param>
		public void UpdatePickerPosition(IImageDocument document, Point pixelPosition)
        {
            // The position is in pixels of the original image, not screen coordinates.
            _pickerUpdateModel?.GetPickerMatrix(document, pixelPosition);
        }

        /// <summary>
        /// Запуск обновления.
        /// Если Picker уже был запущен, то данные обновятся в соответствие с текущим листом.
        /// </summary>
        /// <param name="document">активный документ</param>
        public Task<bool> StartUpdateAsync(IImageDocument document)
        {
            // Calling this again while already running refreshes the data for the current document
            // rather than starting a second update.
            return _pickerUpdateModel?.StartUpdateAsync(document);
        }

        /// <summary>
        /// Окончание обновления
        /// </summary>
        /// <param name="document">активный документ</param>
        public void StopUpdate(IImageDocument document)
        {
            _pickerUpdateModel?.StopUpdate(document);
        }

        /// <summary>
        /// There is nothing to release; the model's callback stays attached.
        /// </summary>
        public void Dispose()
        {
        }

        private void OnPreviewMatrixDataChanged(List<ColorData> matrix)
        {
            _eventAggregator.GetEvent<PreviewMatrixDataChanged>().Publish(matrix);
        }
    }
}
