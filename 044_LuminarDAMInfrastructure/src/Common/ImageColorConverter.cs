/*
 * Maps each image color label to a WPF brush and a circle image for display. The static
 * constructor runs Init once, before either converter is first used. After that, every field is
 * filled and each call hands out the same shared instance. Any value without a case, Uncolored
 * included, gets the transparent brush and the transparent image.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Infrastructure.Common;

public static class ImageColorConverter
{
    static ImageColorConverter()
    {
        Init();
    }

    private static BitmapImage _transparentCircleImage;
    private static BitmapImage _redCircleImage;
    private static BitmapImage _yellowCircleImage;
    private static BitmapImage _greenCircleImage;
    private static BitmapImage _blueCircleImage;
    private static BitmapImage _purpleCircleImage;

    public static BitmapImage ConvertColorTypeToImageSource(ImageColorType imageColorType)
    {
        switch (imageColorType)
        {
            case ImageColorType.Blue:
                return _blueCircleImage;
            case ImageColorType.Green:
                return _greenCircleImage;
            case ImageColorType.Red:
                return _redCircleImage;
            case ImageColorType.Yellow:
                return _yellowCircleImage;
            case ImageColorType.Purple:
                return _purpleCircleImage;
            default:
                return _transparentCircleImage;
        }
    }

    private static SolidColorBrush _transparentColor;
    private static SolidColorBrush _redColor;
    private static SolidColorBrush _yellowColor;
    private static SolidColorBrush _greenColor;
    private static SolidColorBrush _blueColor;
    private static SolidColorBrush _purpleColor;

    public static SolidColorBrush ConvertColorTypeToBrush(ImageColorType imageColorType)
    {
        switch (imageColorType)
        {
            case ImageColorType.Blue:
                return _blueColor;
            case ImageColorType.Green:
                return _greenColor;
            case ImageColorType.Red:
                return _redColor;
            case ImageColorType.Yellow:
                return _yellowColor;
            case ImageColorType.Purple:
                return _purpleColor;
            default:
                return _transparentColor;
        }
    }

    /// <summary>
    /// The brushes and images are created unfrozen on whichever thread first touches the class, and
    /// WPF ties unfrozen objects to the thread that made them.
    /// </summary>
    private static void Init()
    {
        // Each string is an #AARRGGBB color. ColorConverter.ConvertFromString returns object, so
        // the result is cast to Color.
        var redColor =
            (Color)ColorConverter.ConvertFromString("#ffff554c");
        var yellowColor =
            (Color)ColorConverter.ConvertFromString("#ffffef0b");
        var greenColor =
            (Color)ColorConverter.ConvertFromString("#ff66f036");
        var blueColor =
            (Color)ColorConverter.ConvertFromString("#ff009bff");
        var purpleColor =
            (Color)ColorConverter.ConvertFromString("#ffe473ff");

        // A brush made without a color serves as the transparent one, for uncolored items.
        _transparentColor = new SolidColorBrush();
        _redColor = new SolidColorBrush(redColor);
        _yellowColor = new SolidColorBrush(yellowColor);
        _greenColor = new SolidColorBrush(greenColor);
        _blueColor = new SolidColorBrush(blueColor);
        _purpleColor = new SolidColorBrush(purpleColor);

        // The pack URIs point to PNG resources in the Luminar.DAM.Gallery assembly. If one fails
        // to resolve here, the exception escapes the static constructor, and every later use of
        // the class throws TypeInitializationException.
        _transparentCircleImage = new BitmapImage(new Uri("pack://application:,,,/Luminar.DAM.Gallery;component/Resources/TransparentCircle.png", UriKind.Absolute));
        _redCircleImage = new BitmapImage(new Uri("pack://application:,,,/Luminar.DAM.Gallery;component/Resources/RedCircle.png", UriKind.Absolute));
        _yellowCircleImage = new BitmapImage(new Uri("pack://application:,,,/Luminar.DAM.Gallery;component/Resources/YellowCircle.png", UriKind.Absolute));
        _greenCircleImage = new BitmapImage(new Uri("pack://application:,,,/Luminar.DAM.Gallery;component/Resources/GreenCircle.png", UriKind.Absolute));
        _blueCircleImage = new BitmapImage(new Uri("pack://application:,,,/Luminar.DAM.Gallery;component/Resources/BlueCircle.png", UriKind.Absolute));
        _purpleCircleImage = new BitmapImage(new Uri("pack://application:,,,/Luminar.DAM.Gallery;component/Resources/PurpleCircle.png", UriKind.Absolute));
    }
}
