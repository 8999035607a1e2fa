namespace MiplWrapper
{
    /// <summary>
    /// Reports how far the engine has come erasing (inpainting) an area, from 0 to 1.
    /// </summary>
    public delegate void ImageInpaintProgressDelegate(float progress);
}
