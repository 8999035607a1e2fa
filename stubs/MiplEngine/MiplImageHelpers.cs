// Stand-in for the native engine's image accessors that MiplImage reads through.

public static unsafe class MiplImageHelpers
{
    public static int ImageGetLoadState(mipl.Image* image) => image->LoadState;

    public static int ImageGetWidth(mipl.Image* image) => image->Width;

    public static int ImageGetHeight(mipl.Image* image) => image->Height;

    /// <summary>
    /// A copy of the image's 8-bit BGRA pixels, row after row.
    /// </summary>
    public static byte[] ImageGetPixels(mipl.Image* image)
    {
        var pixels = new byte[image->Width * image->Height * 4];
        System.Runtime.InteropServices.Marshal.Copy((System.IntPtr)image->Pixels, pixels, 0, pixels.Length);
        return pixels;
    }
}
