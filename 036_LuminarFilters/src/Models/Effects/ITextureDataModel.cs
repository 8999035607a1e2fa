namespace Luminar.Filters.Models.Effects
{
    /// <summary>
    /// An effect whose value is a texture file path, with the texture's "category:name" kept as
    /// optional data.
    /// </summary>
    public interface ITextureDataModel
    {
        string Value { get; }

        string OptionalDataInfo { get; }
    }
}
