namespace Common.ImageProcessing.Primitives;

/// <summary>Composition grid being evaluated.</summary>
public enum CompositionGridEnum
{
	/// <summary>No grid.</summary>
	None = 0,
	/// <summary>Rule of thirds (4 points).</summary>
	RuleOfThirds = 1,
	/// <summary>Golden ratio, a.k.a. golden points (4 points).</summary>
	GoldenRatio = 2,
	/// <summary>Golden spiral (4 corners of the spiralling rectangles).</summary>
	GoldenSpiral = 3,
	/// <summary>Golden triangle (2 corners).</summary>
	GoldenTriangle = 4,
	/// <summary>Center of the canvas.</summary>
	Center = 5,
	/// <summary>The name the crop panel's overlay menu gives the center grid.</summary>
	Centered = Center,
}

/// <summary>Corner of the canvas a golden-family grid is anchored to.</summary>
public enum CompositionGridCornerEnum
{
	/// <summary>No corner.</summary>
	None = 0,
	/// <summary>Top-left corner.</summary>
	TopLeft = 1,
	/// <summary>Top-right corner.</summary>
	TopRight = 2,
	/// <summary>Bottom-right corner.</summary>
	BottomRight = 3,
	/// <summary>Bottom-left corner.</summary>
	BottomLeft = 4,
}

/// <summary>A composition rule : one candidate crop for a subject.</summary>
public enum CompositionRuleEnum
{
	/// <summary>No rule.</summary>
	Unknown = 0,
	/// <summary>Subject centered horizontally.</summary>
	CenterX = 1,
	/// <summary>Subject centered vertically.</summary>
	CenterY = 2,
	/// <summary>Subject centered on both axes.</summary>
	SalientObject = 3,
	/// <summary>Subject on a rule-of-thirds intersection.</summary>
	Thirds = 4,
	/// <summary>Subject on a golden-ratio point.</summary>
	GoldenRatio = 5,
	/// <summary>Subject at the golden spiral's inner corner, top-left quadrant.</summary>
	GoldenSpiralTopLeft = 6,
	/// <summary>Subject at the golden spiral's inner corner, top-right quadrant.</summary>
	GoldenSpiralTopRight = 7,
	/// <summary>Subject at the golden spiral's inner corner, bottom-right quadrant.</summary>
	GoldenSpiralBottomRight = 8,
	/// <summary>Subject at the golden spiral's inner corner, bottom-left quadrant.</summary>
	GoldenSpiralBottomLeft = 9,
	/// <summary>Subject at the golden triangle's top-left corner.</summary>
	GoldenTriangleTopLeft = 10,
	/// <summary>Subject at the golden triangle's bottom-left corner.</summary>
	GoldenTriangleBottomLeft = 11,
}

/// <summary>Outcome of a composition search.</summary>
public enum CompositionSearchStatusEnum
{
	/// <summary>Completed normally; suggestions may be empty (nothing scored high enough).</summary>
	Ok = 0,
	/// <summary>An abort was requested; suggestions are always empty (all-or-cancel).</summary>
	Canceled = 1,
	/// <summary>Could not run (bad input, or Straighten without an explicit Aspect). <see cref="CompositionSearchResult.Error"/> says why.</summary>
	Failed = 2,
}
