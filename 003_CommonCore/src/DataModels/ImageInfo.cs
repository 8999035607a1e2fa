using System;
using System.Drawing;
using System.IO;

namespace Common.Core.DataModels
{
    /// <summary>
    /// Информация об изображении
    /// </summary>
    public class ImageInfo
    {
        /// <summary>
        /// Source file of the image.
        /// </summary>
        public FileInfo FileInfo { get; set; }

        /// <summary>
        /// Размер изображения
        /// </summary>
        public Size ImageSize { get; set; }

        /// <summary>
        /// Размер текущего изображения
        /// </summary>
        public Size CurrentImageSize { get; set; }

        /// <summary>
        /// Кол-во кадров HDR
        /// </summary>
        public Int32 OriginalImagesCount { get; set; }

        /// <summary>
        /// Чувствительность ISO
        /// </summary>
        public Single IsoSpeed { get; set; }

        /// <summary>
        /// Выдержка затвора (в секундах)
        /// </summary>
        public Single ShutterSpeed { get; set; }

        /// <summary>
        /// Диафрагма (число f-stops)
        /// </summary>
        public Single FNumber { get; set; }

        /// <summary>
        /// Фокусное расстояние объектива (мм)
        /// </summary>
        public Single FocalLength { get; set; }

        /// <summary>
        /// Focal length converted to the 35 mm equivalent.
        /// </summary>
        public Single FocalLength35mm { get; set; }

        /// <summary>
        /// Exposure and lens ranges, presumably across the frames of a multi-frame HDR set.
        /// </summary>
        public Single AvgEV { get; set; }
        public Single MinEV { get; set; }
        public Single MaxEV { get; set; }
        public Single MinFocalLength { get; set; }
        public Single MaxFocalLength { get; set; }
        public Single MinShutter { get; set; }
        public Single MaxShutter { get; set; }

        /// <summary>
        /// Bits per channel reported for the image.
        /// </summary>
        public Int32 ColorDepth { get; set; }

        public String CameraName { get; set; }

        public String CameraModel { get; set; }
    }
}
