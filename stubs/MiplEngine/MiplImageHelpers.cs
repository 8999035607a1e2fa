// Stand-in for the native engine's image accessors that MiplImage reads through.

public static unsafe class MiplImageHelpers
{
    public static int ImageGetLoadState(mipl.Image* image) => image->LoadState;

    public static int ImageGetWidth(mipl.Image* image) => image->Width;

    public static int ImageGetHeight(mipl.Image* image) => image->Height;
}
