/*
 * Exposes an image's stored EXIF attributes as typed properties. Each property falls back to its
 * type's default (0, false or null) when no attribute record is present. A white-balance icon type
 * is derived when the model is built and whenever metadata is refilled. The capture date is
 * computed lazily from a Unix-seconds timestamp and the image's file path, then cached.
 * FillMetadata updates the existing record in place and does not touch the cached date, so
 * UpdateImageDateTime must be called afterwards for GetImageDateTime to reflect the new value.
 */
using System;
using DBCoreWinWrapper;
using Common.Core.Helpers;
using Luminar.DAM.Core.Converters;
using Luminar.DAM.Core.Enums;
using MiplWrapper;


namespace Luminar.DAM.Core.Models
{
    public class ImageAttributesModel
    {
        #region Properties

        public int WhiteBalance => ExivAttributes?.WhiteBalance ?? default(int);
        public int MeteringMode => ExivAttributes?.MeteringMode ?? default(int);
        public string CameraName => ExivAttributes?.CameraName;
        public string CameraModel => ExivAttributes?.CameraModel;
        public string LensMaker => ExivAttributes?.LensMaker;
        public string LensPrettyName => ExivAttributes?.LensPrettyName;
        public float ISO => ExivAttributes?.IsoSpeed ?? default(float);
        public float Aperture => ExivAttributes?.Aperture ?? default(float);
        public float ExposureValue => ExivAttributes?.EV ?? default(float);
        public float FocalLength => ExivAttributes?.FocalLength ?? default(float);
        public float MinFocalLength => ExivAttributes?.MinFocalLength ?? default(float);
        public float MaxFocalLength => ExivAttributes?.MaxFocalLength ?? default(float);
        /// <summary>
        /// Stored rather than computed, so it changes only through SetWhiteBalanceIconType.
        /// </summary>
        public WhiteBalanceIconTypeEnum WhiteBalanceIconType { get; private set; }
        public float ShutterSpeed => ExivAttributes?.ShutterSpeed ?? default(float);

        /// <summary>
        /// Seconds since the Unix epoch, or 0 when there is no attribute record.
        /// </summary>
        private long CaptureTime => ExivAttributes?.DateTime ?? default(long);
        public bool IsFullFilled => ExivAttributes?.IsFullFilled ?? default(bool);

        public DBExivImgAttribWrapper ExivAttributes { get; private set; }
        private readonly ImagePathModel _pathModel;

        /// <summary>
        /// Stays null until the first GetImageDateTime call, then holds the cached date.
        /// </summary>
        private DateTime? _imageDateTime;

        #endregion //Properties

        internal ImageAttributesModel(DBExivImgAttribWrapper exivAttributes, ImagePathModel pathModel)
        {
            ExivAttributes = exivAttributes;
            _pathModel = pathModel;
            SetWhiteBalanceIconType();
        }

        public DateTime GetImageDateTime()
        {
            if (!_imageDateTime.HasValue)
            {
                _imageDateTime = CreateImageDateTime();
            }
            return _imageDateTime.Value;
        }

        /// <summary>
        /// The date is read again from the metadata, after it was filled anew.
        /// </summary>
        public void UpdateImageDateTime()
        {
            _imageDateTime = CreateImageDateTime();
        }

        /// <summary>
        /// Formats the cached date with the given DateTime format pattern.
        /// </summary>
        public string GetImageDateTime(string pattern)
        {
            var date = GetImageDateTime();
            return date.ToString(pattern);
        }

        public void FillMetadata(ExifDataWrapper fullMetadata)
        {
            // Copies the new values into the existing attribute record rather than replacing it,
            // then re-derives the icon type.
            ExivAttributesHelper.UpdateMetadata(ExivAttributes, fullMetadata);
            SetWhiteBalanceIconType();
        }

        public void FillMetadata(DBExivImgAttribWrapper newExivAttributes)
        {
            ExivAttributesHelper.UpdateMetadata(ExivAttributes, newExivAttributes);
            SetWhiteBalanceIconType();
        }

        private void SetWhiteBalanceIconType()
        {
            // A value of 0 maps to Auto and 1 maps to Manual, and any other value is Unknown. With
            // no attribute record WhiteBalance reads 0, so the icon is Auto.
            switch (WhiteBalance)
            {
                case 0:
                    WhiteBalanceIconType = WhiteBalanceIconTypeEnum.Auto;
                    break;
                case 1:
                    WhiteBalanceIconType = WhiteBalanceIconTypeEnum.Manual;
                    break;
                default:
                    WhiteBalanceIconType = WhiteBalanceIconTypeEnum.Unknown;
                    break;
            }
        }

        private DateTime CreateImageDateTime()
        {
            // The file path is passed along with the seconds. It is null when no path model was
            // given.
            return DateTimeHelper.GetDateTimeFromUnixSeconds(CaptureTime, _pathModel?.PathToFile);
        }
    }
}
