namespace Common.LoadImage.Models
{
    /// <summary>
    /// Loads the textures of the tools; TextureLoader implements it.
    /// </summary>
    public interface ITextureLoader
    {
    }
}
