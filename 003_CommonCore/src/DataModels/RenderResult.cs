using System;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;

namespace Common.Core.DataModels
{
    /// <summary>
    /// Класс содержит данные результата try processing canvas
    /// </summary>
    public class RenderResult : IRenderResult
    {
        /// <summary>
        /// The operation id lets a caller match a result to its render request.
        /// </summary>
        public RenderResult(Int64 operationID)
        {
            RenderID = operationID;
        }
        
        /// <summary>
        /// Оригинальное изображение
        /// </summary>
        public ImageVary ImageOriginal { get; set; }

        /// <summary>
        /// Текущее изображение
        /// </summary>
        public ImageVary ImageCurrent { get; set; }

        /// <summary>
        /// Preview изображения
        /// </summary>
        public ImageVary ImagePreview { get; set; }

        /// <summary>
        /// Гистограммы для RGB+GRAY
        /// </summary>
        public HistogramImages HistogramImages { get; set; }

        public ProcessingTypeEnum ProcessingType { get; set; }

        public ProcessingRenderEnum ProcessingRender { get; set; }

        public Int64 RenderID { get; private set; }
    }
}
