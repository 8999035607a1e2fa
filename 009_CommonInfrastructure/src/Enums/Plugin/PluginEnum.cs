namespace Common.Infrastructure.Enums.Plugin
{
    /// <summary>
    /// The host program that started the program as its plug-in; None for a normal start.
    /// </summary>
    public enum PluginEnum
    {
        None,
        WindowsExplorer,
        PhotoInstinct
    }
}
