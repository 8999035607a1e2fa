/*
 * Crop settings of size, center, location and angle, with field-by-field equality and a copy
 * method.
 */
using System;
using System.Drawing;
using Common.Core.Interfaces;

namespace Common.Core.DataModels
{
    public class CropAdjustment : ICropAdjustment, IEquatable<ICropAdjustment>
    {
        public Size CropSize { get; set; }

        public Point CropCenter { get; set; }

        public Point CropLocation { get; set; }

        public Double CropAngle { get; set; }

        /// <summary>
        /// Two crops are equal only when all four values match exactly. The angle uses
        /// Double.Equals, so no tolerance applies, and null is never equal.
        /// </summary>
        public bool Equals(ICropAdjustment other)
        {
            if (other == null)
                return false;
            if (!CropSize.Equals(other.CropSize))
                return false;
            if (!CropCenter.Equals(other.CropCenter))
                return false;
            if (!CropLocation.Equals(other.CropLocation))
                return false;
            if (!CropAngle.Equals(other.CropAngle))
                return false;
            return true;
        }

        /// <summary>
        /// Size and Point are structs, so the copy shares no state with this instance.
        /// </summary>
        public ICropAdjustment Copy()
        {
            return new CropAdjustment
            {
                CropSize = CropSize,
                CropCenter = CropCenter,
                CropLocation = CropLocation,
                CropAngle = CropAngle,
            };
        }
    }
}
