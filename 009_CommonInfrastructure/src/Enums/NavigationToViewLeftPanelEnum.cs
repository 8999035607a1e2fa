namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// What the left panel shows. None until a view is set.
    /// </summary>
    public enum NavigationToViewLeftPanelEnum
    {
        None,
        Catalog,
        Tools,
    }
}
