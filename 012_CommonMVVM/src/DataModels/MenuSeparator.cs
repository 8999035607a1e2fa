namespace Common.MVVM.DataModels
{
    /// <summary>
    /// A line between groups of menu entries; it has no name and runs nothing.
    /// </summary>
    public class MenuSeparator : MenuSelectableItem
    {
        public MenuSeparator() : base(null, null, null)
        {
        }
    }
}
