namespace Luminar5.UI.ViewModels.RightPanel.Templates.Buttons
{
    /// <summary>
    /// Key type for template tab content; the presets and the user collections.
    /// </summary>
    public enum TemplatesButtonType
    {
        Presets,
        UserCollection
    }
}
