using Common.Infrastructure.DataModels.Export.Enums;

namespace Common.Files.Export
{
    /// <summary>
    /// The signature (watermark) drawn on an exported or printed image. The sliders (shadow,
    /// opacity, size, insets) run from 0 to 100.
    /// </summary>
    public class SignatureSettings
    {
        public bool IsEnabled { get; set; }

        public SignatureTypes SignatureType { get; set; }

        public SignatureAlignments Alignment { get; set; } = SignatureAlignments.BottomRight;

        public SignatureBlendModes BlendMode { get; set; }

        public double Shadow { get; set; }

        public double Opacity { get; set; } = 100;

        public double Size { get; set; } = 30;

        public double InsetHorizontal { get; set; } = 20;

        public double InsetVertical { get; set; } = 20;

        public string Text { get; set; }

        public string FontFamilyName { get; set; }

        public SignatureColors TextColor { get; set; }

        /// <summary>
        /// The signature image; one of the default signatures may be named relative to their folder.
        /// </summary>
        public string ImagePath { get; set; }
    }
}
