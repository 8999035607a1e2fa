namespace Luminar5.UI.ViewModels.RightPanel.Templates.Buttons
{
    /// <summary>
    /// Key type for template tab content; only Presets exists.
    /// </summary>
    public enum TemplatesButtonType
    {
        Presets
    }
}
