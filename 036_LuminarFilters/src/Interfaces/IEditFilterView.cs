using System;

namespace Luminar.Filters.Interfaces
{
    /// <summary>
    /// The view of one past edit in the edits tab.
    /// </summary>
    public interface IEditFilterView : IFilterView
    {
        /// <summary>
        /// Raised with true when the pointer enters the view and false when it leaves.
        /// </summary>
        event EventHandler<bool> Hovered;

        bool IsEditRaw { get; }

        string EditId { get; }

        bool IsActive { get; set; }

        bool IsHighlighted { get; set; }
    }
}
