namespace Common.ImageProcessing.Primitives;

/// <summary>Watermark font settings</summary>
public struct WatermarkFontSettings
{
	/// <summary>Full path to font file</summary>
	public string FontFilePath { get; set; }
	/// <summary>Font size in points</summary>
	public int FontSize { get; set; }
	/// <summary>Font color as normalized RGB</summary>
	public PixelRGBFloat Color { get; set; }
}

/// <summary>Watermark rendering settings</summary>
public struct WatermarkSettings
{
	/// <summary>Logo size relative to image (0-1)</summary>
	public float Size { get; set; }
	/// <summary>Horizontal inset from image edge (0-1)</summary>
	public float InsetHorizontal { get; set; }
	/// <summary>Vertical inset from image edge (0-1)</summary>
	public float InsetVertical { get; set; }
	/// <summary>Drop shadow intensity 0 (none) to 1 (dark)</summary>
	public float Shadow { get; set; }
	/// <summary>Logo opacity 0 (transparent) to 1 (opaque)</summary>
	public float Opacity { get; set; }
	/// <summary>How logo blends with image</summary>
	public WatermarkBlendMode BlendMode { get; set; }
	/// <summary>Position on the image</summary>
	public WatermarkPosition Position { get; set; }
}

/// <summary>Logo position on the image</summary>
public enum WatermarkPosition
{
	/// <summary>
	/// Declaration order sets the implicit values 0 to 8, row by row from top to bottom. Reordering
	/// or inserting members changes the stored value of every later member.
	/// </summary>
	TopLeft,
	TopCenter,
	TopRight,
	MiddleLeft,
	MiddleCenter,
	MiddleRight,
	BottomLeft,
	BottomCenter,
	BottomRight,
	Center = MiddleCenter
}

/// <summary>How logo blends with image</summary>
public enum WatermarkBlendMode
{
	/// <summary>
	/// Members have implicit values starting at 0 in declaration order. Adding or reordering
	/// members shifts the values of every later member.
	/// </summary>
	Normal,
	Darken,
	Multiply,
	ColorBurn,
	Lighten,
	Screen,
	Overlay,
	SoftLight,
	HardLight,
	Difference,
	Subtract,
	Hue,
	Color,
	Luminosity,
	ColorDodge,
	Saturation,
	Exclusion,
	/// <summary>The plain drawing over the image, as Normal.</summary>
	SourceOver = Normal,
}
