namespace Luminar.Filters
{
    /// <summary>
    /// The margin a filter item is shown with, set through FilterItemDisplayAttribute.
    /// </summary>
    public enum FilterItemMargin
    {
        Normal,
        NoMargin,
        /// <summary>
        /// No margin, whatever place the item takes.
        /// </summary>
        NoMarginPermanent,
        NoOffset,
        Bottom,
        OneLine
    }
}
