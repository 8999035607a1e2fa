using System;
using System.Drawing;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// A crop: its size, centre and location in image pixels and its angle.
    /// </summary>
    public interface ICropAdjustment : IEquatable<ICropAdjustment>
    {
        Size CropSize { get; set; }

        Point CropCenter { get; set; }

        Point CropLocation { get; set; }

        double CropAngle { get; set; }

        ICropAdjustment Copy();
    }
}
