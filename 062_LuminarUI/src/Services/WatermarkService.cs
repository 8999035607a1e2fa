/*
 * Translates signature settings into watermark calls on an image composer. Apply chooses the text
 * or image path, UpdateSettings pushes only the placement and look, and Hide clears the watermark
 * by adding an image watermark with an empty path and default settings. A null composer is a
 * no-op. Null or disabled settings, blank text, an unresolvable font or a missing image file all
 * end in Hide. Slider values from 0 to 100 are mapped linearly to percent ranges, and enums map
 * one to one with a fallback.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Common.Files.Export;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Logics.Loggers;
using Luminar.UI.Interfaces;

namespace Luminar.UI.Services
{
    public class WatermarkService : IWatermarkService
    {
        /// <summary>
        /// Every text watermark uses this font size, whatever settings.Size is; Size travels
        /// separately in WatermarkSettings.
        /// </summary>
        private const int TextWatermarkFontSize = 256;

        private readonly IPathsProvider _pathsProvider;

        public WatermarkService(IPathsProvider pathsProvider)
        {
            _pathsProvider = pathsProvider;
        }

        public void Apply(IImageComposer composer, SignatureSettings settings)
        {
            if (composer == null)
            {
                return;
            }

            if (settings == null || !settings.IsEnabled)
            {
                Hide(composer);

                return;
            }

            if (settings.SignatureType == SignatureTypes.Text)
            {
                ApplyTextWatermark(composer, settings);
            }
            else
            {
                ApplyImageWatermark(composer, settings);
            }
        }

        /// <summary>
        /// Changes only placement, size, opacity, shadow and blend through SetWatermarkSettings;
        /// the text or image stays as last applied.
        /// </summary>
        public void UpdateSettings(IImageComposer composer, SignatureSettings settings)
        {
            if (composer == null)
            {
                return;
            }

            if (settings == null || !settings.IsEnabled)
            {
                Hide(composer);

                return;
            }

            composer.SetWatermarkSettings(ToWatermarkSettings(settings));
        }

        public void Hide(IImageComposer composer)
        {
            if (composer == null)
            {
                return;
            }

            composer.AddImageWatermark(string.Empty, default(WatermarkSettings));
        }

        private void ApplyTextWatermark(IImageComposer composer, SignatureSettings settings)
        {
            if (string.IsNullOrWhiteSpace(settings.Text))
            {
                Hide(composer);

                return;
            }

            // The composer takes a font file path, so the family name must resolve to a local file
            // or the watermark is hidden.
            var fontFilePath = ResolveFontFilePath(settings.FontFamilyName);

            if (string.IsNullOrEmpty(fontFilePath))
            {
                Hide(composer);

                return;
            }

            var fontSettings = new WatermarkFontSettings
            {
                FontFilePath = fontFilePath,
                FontSize = TextWatermarkFontSize,
                Color = ToPixel(settings.TextColor),
            };

            composer.AddTextWatermark(settings.Text, fontSettings, ToWatermarkSettings(settings));
        }

        private void ApplyImageWatermark(IImageComposer composer, SignatureSettings settings)
        {
            // ImagePath is resolved against the default signatures folder; with no paths provider
            // a null base folder is passed.
            var path = SignatureImagePathHelper.ToAbsolute(settings.ImagePath, _pathsProvider?.GetDefaultSignaturesFolderPath());

            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Hide(composer);

                return;
            }

            composer.AddImageWatermark(path, ToWatermarkSettings(settings));
        }

        /// <summary>
        /// Size maps to 5–40 percent and both insets to 0–20 percent; Shadow and Opacity are passed
        /// through unscaled.
        /// </summary>
        private static WatermarkSettings ToWatermarkSettings(SignatureSettings settings)
        {
            return new WatermarkSettings
            {
                Size = ToPercent(settings.Size, 5, 40),
                InsetHorizontal = ToPercent(settings.InsetHorizontal, 0, 20),
                InsetVertical = ToPercent(settings.InsetVertical, 0, 20),
                Shadow = (float)settings.Shadow,
                Opacity = (float)settings.Opacity,
                BlendMode = ToBlendMode(settings.BlendMode),
                Position = ToPosition(settings.Alignment),
            };
        }

        /// <summary>
        /// Linear map from the 0–100 slider: for Size, 50 gives 5 + 0.5 × 35 = 22.5, 0 gives 5 and
        /// 100 gives 40. Nothing is clamped, so a slider value of 120 would give 47.
        /// </summary>
        private static float ToPercent(double sliderValue, double minPercent, double maxPercent)
        {
            const double sliderMinimum = 0d;
            const double sliderMaximum = 100d;

            return (float)(minPercent + (sliderValue - sliderMinimum) / (sliderMaximum - sliderMinimum) * (maxPercent - minPercent));
        }

        private static PixelRGBFloat ToPixel(SignatureColors color)
        {
            // Only Black maps to black; any other value gives white.
            return color == SignatureColors.Black
                    ? new PixelRGBFloat(0f, 0f, 0f)
                    : new PixelRGBFloat(1f, 1f, 1f);
        }

        private static WatermarkPosition ToPosition(SignatureAlignments alignment)
        {
            switch (alignment)
            {
                case SignatureAlignments.TopLeft:
                    return WatermarkPosition.TopLeft;
                case SignatureAlignments.TopCenter:
                    return WatermarkPosition.TopCenter;
                case SignatureAlignments.TopRight:
                    return WatermarkPosition.TopRight;
                case SignatureAlignments.MiddleLeft:
                    return WatermarkPosition.MiddleLeft;
                case SignatureAlignments.MiddleCenter:
                    return WatermarkPosition.Center;
                case SignatureAlignments.MiddleRight:
                    return WatermarkPosition.MiddleRight;
                case SignatureAlignments.BottomLeft:
                    return WatermarkPosition.BottomLeft;
                case SignatureAlignments.BottomCenter:
                    return WatermarkPosition.BottomCenter;
                // BottomRight and any value not listed above both give BottomRight.
                default:
                    return WatermarkPosition.BottomRight;
            }
        }

        private static WatermarkBlendMode ToBlendMode(SignatureBlendModes blendMode)
        {
            switch (blendMode)
            {
                case SignatureBlendModes.Multiply:
                    return WatermarkBlendMode.Multiply;
                case SignatureBlendModes.Screen:
                    return WatermarkBlendMode.Screen;
                case SignatureBlendModes.Overlay:
                    return WatermarkBlendMode.Overlay;
                case SignatureBlendModes.ColorDodge:
                    return WatermarkBlendMode.ColorDodge;
                case SignatureBlendModes.ColorBurn:
                    return WatermarkBlendMode.ColorBurn;
                case SignatureBlendModes.SoftLight:
                    return WatermarkBlendMode.SoftLight;
                case SignatureBlendModes.HardLight:
                    return WatermarkBlendMode.HardLight;
                case SignatureBlendModes.Difference:
                    return WatermarkBlendMode.Difference;
                case SignatureBlendModes.Hue:
                    return WatermarkBlendMode.Hue;
                case SignatureBlendModes.Saturation:
                    return WatermarkBlendMode.Saturation;
                case SignatureBlendModes.Color:
                    return WatermarkBlendMode.Color;
                case SignatureBlendModes.Luminosity:
                    return WatermarkBlendMode.Luminosity;
                case SignatureBlendModes.Exclusion:
                    return WatermarkBlendMode.Exclusion;
                // Any blend mode not listed above gives SourceOver.
                default:
                    return WatermarkBlendMode.SourceOver;
            }
        }

        /// <summary>
        /// A blank family name falls back to Arial. The family is looked up as a WPF Typeface with
        /// normal style, weight and stretch only, so bold or italic faces are never chosen. Null
        /// means no usable file, and exceptions are logged and also give null.
        /// </summary>
        private static string ResolveFontFilePath(string fontFamilyName)
        {
            var familyName = string.IsNullOrWhiteSpace(fontFamilyName) ? "Arial" : fontFamilyName;

            try
            {
                var typeface = new Typeface(new FontFamily(familyName), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

                if (!typeface.TryGetGlyphTypeface(out var glyphTypeface))
                {
                    return null;
                }

                var uri = glyphTypeface.FontUri;

                // Fonts whose URI is not a local file, or whose file is gone, give null, and the
                // text watermark is then hidden.
                return uri != null && uri.IsFile && File.Exists(uri.LocalPath) ? uri.LocalPath : null;
            }
            catch (Exception exception)
            {
                Log.Error($"Watermark: failed to resolve a font file for '{familyName}'", exception);

                return null;
            }
        }
    }
}
