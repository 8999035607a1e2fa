/*
 * Turns the earliest and latest image dates into one display string.
 */
using System;

namespace Luminar.DAM.Gallery.Helpers
{
    public interface IDateIntervalFormatter
    {
        string Format(DateTime minImageDate, DateTime maxImageDate);
    }
}
