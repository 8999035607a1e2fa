namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// File names and extensions under which the program keeps its presets and templates.
    /// </summary>
    public interface IAppSettings
    {
        /// <summary>
        /// The extension of a template's folder, such as ".lmpt".
        /// </summary>
        string TemplateExtension { get; }

        /// <summary>
        /// The extension of a preset file, with its dot.
        /// </summary>
        string PresetExtensionWithDot { get; }

        /// <summary>
        /// The name of the preset file inside a template's folder.
        /// </summary>
        string DefaultPresetName { get; }

        string TemplateCollectionExtension { get; }

        string AssetsCollectionExtension { get; }
    }
}
