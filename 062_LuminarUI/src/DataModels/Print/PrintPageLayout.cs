/*
 * Works out where an image lands on a printed page, in device-independent units at 96 per inch.
 * Create derives the printable area from the margins and decides whether to turn the image 90
 * degrees to match that area's orientation. It then fits or fills the image, centred in the area.
 * The resulting immutable layout offers the pre-rotation rectangle, a preview scale, and
 * conversions between DIPs and hundredths of an inch or tenths of a millimetre.
 */
using System;
using System.Linq;
using System.Windows;

namespace Luminar.UI.DataModels.Print;

public class PrintPageLayout
{ 
    public const double DipsPerInch = 96.0;
    public const double TenthsOfMillimeterPerInch = 254.0;

    private const double PaperSizeTolerance = 2.0;
    private const double ClockwiseRotationAngle = 90.0;

    /// <summary>
    /// 0.2 inch on every side, which is 19.2 DIPs.
    /// </summary>
    public static Thickness DefaultMargins { get; } = new Thickness(0.2 * DipsPerInch);
    
    public static Thickness NoMargins { get; } = new Thickness(0);
    /// <summary>
    /// Zero-size page, so IsEmpty is true; Create returns it for any page without area.
    /// </summary>
    public static PrintPageLayout Empty { get; } = new PrintPageLayout(default, default, default, 0);

    public Size PageSize { get; }
    public Rect PrintableRect { get; }
    public Rect ImageRect { get; }
    public double ImageRotationAngle { get; }

    public bool IsEmpty => !HasArea(PageSize);
    public bool IsImageRotated => ImageRotationAngle != 0;

    /// <summary>
    /// True when zoom to fill made the image larger than the printable area in either direction;
    /// only sizes are compared, not positions.
    /// </summary>
    public bool IsImageCropped =>
        ImageRect.Width > PrintableRect.Width || ImageRect.Height > PrintableRect.Height;

    /// <summary>
    /// Image rectangle in printer page coordinates before 90-degree canvas rotation.
    /// </summary>
    public Rect UnrotatedImageRect
    {
        get
        {
            if (!IsImageRotated) return ImageRect;

            // Swaps width and height about the same centre: a 600 by 400 rect at 0,0 becomes 400
            // by 600 at 100,-100, with the centre still at 300,200.
            return new Rect(
                ImageRect.X + (ImageRect.Width - ImageRect.Height) / 2.0,
                ImageRect.Y + (ImageRect.Height - ImageRect.Width) / 2.0,
                ImageRect.Height,
                ImageRect.Width);
        }
    }

    private PrintPageLayout(Size pageSize, Rect printableRect, Rect imageRect, double imageRotationAngle)
    {
        PageSize = pageSize;
        PrintableRect = printableRect;
        ImageRect = imageRect;
        ImageRotationAngle = imageRotationAngle;
    }

    public static PrintPageLayout Create(
        Size pageSize,
        Thickness margins,
        Size imageSize,
        bool isZoomToFill,
        bool isRotateToFill)
    {
        if (!HasArea(pageSize)) return Empty;

        var printableRect = GetPrintableRect(pageSize, margins);
        // Rotation needs the flag, opposite orientations and neither size square; a size without
        // area counts as square, so it also blocks rotation.
        bool shouldRotateImage = isRotateToFill &&
                                 IsLandscape(imageSize) != IsLandscape(printableRect.Size) &&
                                 !IsSquare(imageSize) &&
                                 !IsSquare(printableRect.Size);
        Size imageRenderSize = shouldRotateImage
            ? new Size(imageSize.Height, imageSize.Width)
            : imageSize;
        // An image without area takes the whole printable rect.
        Rect imageRect = HasArea(imageRenderSize)
            ? GetImageRect(printableRect, imageRenderSize, isZoomToFill)
            : printableRect;

        return new PrintPageLayout(
            pageSize,
            printableRect,
            imageRect,
            shouldRotateImage ? ClockwiseRotationAngle : 0);
    }

    /// <summary>
    /// Example: an unrotated width of 768 DIPs is 8 inches, or 2400 pixels at 300 ppi, so a
    /// 4800-pixel-wide image gives 0.5 and a 2000-pixel one is capped at 1.
    /// </summary>
    public double GetImageScale(Size imagePixelSize, int ppi)
    {
        if (ppi <= 0 || IsEmpty || !HasArea(imagePixelSize)) return 1;

        // Preview must not upscale beyond original resolution. Zoom to Fill
        // can legitimately crop, but Zoom to Fit and None must still keep
        // the entire image inside the printable area.
        return Math.Min(1.0, UnrotatedImageRect.Width / DipsPerInch * ppi / imagePixelSize.Width);
    }

    /// <summary>
    /// 850 hundredths is 8.5 inches, or 816 DIPs; ToHundredthsOfInch turns 816 back into 850.
    /// </summary>
    public static double FromHundredthsOfInch(double hundredthsOfInch) =>
        hundredthsOfInch / 100.0 * DipsPerInch;

    public static double FromTenthsOfMillimeter(double tenthsOfMillimeter) =>
        tenthsOfMillimeter / TenthsOfMillimeterPerInch * DipsPerInch;

    public static double ToHundredthsOfInch(double dips) => dips / DipsPerInch * 100.0;

    /// <summary>
    /// Compares short sides with short sides and long with long, each within 2 DIPs, so portrait
    /// and landscape of one size match.
    /// </summary>
    public static bool IsSamePaperSize(Size first, Size second) =>
        Math.Abs(Math.Min(first.Width, first.Height) - Math.Min(second.Width, second.Height)) <= PaperSizeTolerance &&
        Math.Abs(Math.Max(first.Width, first.Height) - Math.Max(second.Width, second.Height)) <= PaperSizeTolerance;

    private static Rect GetPrintableRect(Size pageSize, Thickness margins)
    {
        // Negative margins count as zero; if the margins leave no width or height, the whole page
        // is printable.
        double left = Math.Max(0.0, margins.Left);
        double top = Math.Max(0.0, margins.Top);
        double width = pageSize.Width - left - Math.Max(0.0, margins.Right);
        double height = pageSize.Height - top - Math.Max(0.0, margins.Bottom);

        return width <= 0 || height <= 0
            ? new Rect(pageSize)
            : new Rect(left, top, width, height);
    }

    private static Rect GetImageRect(Rect area, Size imageSize, bool isZoomToFill)
    {
        double fitScaleX = area.Width / imageSize.Width;
        double fitScaleY = area.Height / imageSize.Height;
        // Fit takes the smaller scale and fill the larger. For a 600 by 400 area and a 300 by 300
        // image, fit gives 400 by 400 placed 100 in from the left. Fill gives 600 by 600 placed
        // 100 above the top, which overflows the area.
        double scale = isZoomToFill
            ? Math.Max(fitScaleX, fitScaleY)
            : Math.Min(fitScaleX, fitScaleY);
        double width = imageSize.Width * scale;
        double height = imageSize.Height * scale;

        return new Rect(
            area.X + (area.Width - width) / 2.0,
            area.Y + (area.Height - height) / 2.0,
            width,
            height);
    }

    private static bool HasArea(Size size) => !size.IsEmpty && size.Width > 0 && size.Height > 0;

    private static bool IsLandscape(Size size) => size.Width > size.Height;

    private static bool IsSquare(Size size) => !HasArea(size) || size.Width == size.Height;
}
