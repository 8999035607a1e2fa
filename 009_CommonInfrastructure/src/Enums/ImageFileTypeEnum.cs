/*
 * Lists the image file formats, numbered implicitly from BMP = 0.
 */
namespace Common.Infrastructure.Enums
{
    public enum ImageFileTypeEnum
    {
        BMP,
        JPEG,
        JPEG2000,
        PNG,
        PSD,
        TIFF,
        OpenEXR,
        HEIF,
        RAW,
    }
}
