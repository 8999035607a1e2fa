namespace Common.Core.Interfaces.Texture
{
    /// <summary>
    /// The model behind the view that moves, scales and turns a layer or texture over the image.
    /// Its users call nothing through this name; the overlays' image menu is given it.
    /// </summary>
    public interface IMoveTextureModel
    {
    }
}
