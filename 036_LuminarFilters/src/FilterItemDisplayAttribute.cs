/*
 * Attribute that carries a FilterItemMargin value in its settable Margin property.
 */
using System;

namespace Luminar.Filters
{
    public class FilterItemDisplayAttribute : Attribute
    {
        public FilterItemMargin Margin { get; set; }
    }
}
