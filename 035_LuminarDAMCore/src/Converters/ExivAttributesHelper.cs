using System.IO;
using Common.Files.Helpers;
using Common.Infrastructure.Interfaces;
using DBCoreWinWrapper;
using MiplWrapper;

namespace Luminar.DAM.Core.Converters
{
    /// <summary>
    /// Turns the metadata the image engine reads into the attributes the catalogue keeps.
    /// </summary>
    public static class ExivAttributesHelper
    {
        /// <summary>
        /// The file's size and attributes for its import; null when the file cannot be read.
        /// </summary>
        public static ImageMetadata GetImageMetadataDTO(IExifLoader exifLoader, FileInfo fileInfo)
        {
            // The image engine reads no video: a video's size and length are read after its import.
            ExifDataWrapper metadata = exifLoader.ReadMetadata(fileInfo.FullName, false)
                ?? (VideoFileTypes.CheckFileName(fileInfo.Name) ? new ExifDataWrapper() : null);
            return metadata == null ? null : new ImageMetadata(fileInfo, metadata.Width, metadata.Height, ConvertMiplExifToDbExivAttributes(metadata, fileInfo));
        }

        public static DBExivImgAttribWrapper ConvertMiplExifToDbExivAttributes(ExifDataWrapper metadata, FileInfo fileInfo)
        {
            DBExivImgAttribWrapper attributes = new DBExivImgAttribWrapper { IsRaw = ImageFileTypes.IsRawExtension(fileInfo.Extension.ToLowerInvariant()) };
            UpdateMetadata(attributes, metadata);
            return attributes;
        }

        /// <summary>
        /// Takes the full metadata read from the file; the attributes are then full.
        /// </summary>
        public static void UpdateMetadata(DBExivImgAttribWrapper attributes, ExifDataWrapper metadata)
        {
            if (attributes == null || metadata == null)
            {
                return;
            }
            attributes.IsoSpeed = metadata.IsoSpeed;
            attributes.ShutterSpeed = metadata.ShutterSpeed;
            attributes.Aperture = metadata.FNumber;
            attributes.FocalLength = metadata.FocalLength;
            attributes.MinFocalLength = metadata.MinFocalLength;
            attributes.MaxFocalLength = metadata.MaxFocalLength;
            // The names read from the file stand as read; one the file does not hold is empty.
            attributes.CameraName = metadata.CameraName ?? string.Empty;
            attributes.CameraModel = metadata.CameraModel ?? string.Empty;
            attributes.LensMaker ??= string.Empty;
            attributes.LensPrettyName ??= string.Empty;
            attributes.Rating = metadata.Rating;
            attributes.IsFullFilled = true;
        }

        public static void UpdateMetadata(DBExivImgAttribWrapper attributes, DBExivImgAttribWrapper newAttributes)
        {
            if (attributes == null || newAttributes == null)
            {
                return;
            }
            attributes.IsoSpeed = newAttributes.IsoSpeed;
            attributes.ShutterSpeed = newAttributes.ShutterSpeed;
            attributes.Aperture = newAttributes.Aperture;
            attributes.FocalLength = newAttributes.FocalLength;
            attributes.MinFocalLength = newAttributes.MinFocalLength;
            attributes.MaxFocalLength = newAttributes.MaxFocalLength;
            attributes.EV = newAttributes.EV;
            attributes.WhiteBalance = newAttributes.WhiteBalance;
            attributes.MeteringMode = newAttributes.MeteringMode;
            attributes.CameraModel = newAttributes.CameraModel;
            attributes.LensPrettyName = newAttributes.LensPrettyName;
            attributes.DateTime = newAttributes.DateTime;
            attributes.Rating = newAttributes.Rating;
            attributes.IsRaw = newAttributes.IsRaw;
            attributes.IsFullFilled = newAttributes.IsFullFilled;
        }
    }
}
