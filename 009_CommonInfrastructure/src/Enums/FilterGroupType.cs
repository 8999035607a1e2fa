namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// A group of tools in the right panel (a tab or a section of one).
    /// </summary>
    public enum FilterGroupType
    {
        Essential,
        Essentials,
        Creative,
        Portrait,
        Pro,
        Professional,
        ProFilters,
        Canvas,
        Layers,
        Tools,
        LocalMasking,
        LocalMaskingGroup,
        Modified,
        HiddenConnected,
        Deprecated
    }
}
