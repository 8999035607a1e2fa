namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// The tabs of the right panel's edit area.
    /// </summary>
    public enum ButtonType
    {
        Tools,
        Edits,
        Filters,
        LocalMasking,
        History,
        PresetButton
    }
}
