/*
 * Maps golden spiral and golden triangle rules to the canvas corner they anchor to, then
 * transforms that corner for preview display by mirror flips, counterclockwise quarter turns, or
 * the mirror pair that carries one corner onto another. Each corner is handled as two flags, left
 * and top, so a flip toggles one flag and Create rebuilds the enum. None passes through every
 * transform unchanged.
 */
namespace Common.ImageProcessing.Primitives;

/// <summary>Reuses the composition grid corner model for editor-only preview controls.</summary>
public static class CompositionGridCornerHelper
{
	/// <summary>Extracts the corner from a golden-family composition rule.</summary>
	public static CompositionGridCornerEnum FromRule(CompositionRuleEnum rule, CompositionGridEnum grid) => (grid, rule) switch
	{
		(CompositionGridEnum.GoldenSpiral, CompositionRuleEnum.GoldenSpiralTopLeft) => CompositionGridCornerEnum.TopLeft,
		(CompositionGridEnum.GoldenSpiral, CompositionRuleEnum.GoldenSpiralTopRight) => CompositionGridCornerEnum.TopRight,
		(CompositionGridEnum.GoldenSpiral, CompositionRuleEnum.GoldenSpiralBottomRight) => CompositionGridCornerEnum.BottomRight,
		(CompositionGridEnum.GoldenSpiral, CompositionRuleEnum.GoldenSpiralBottomLeft) => CompositionGridCornerEnum.BottomLeft,
		(CompositionGridEnum.GoldenTriangle, CompositionRuleEnum.GoldenTriangleTopLeft) => CompositionGridCornerEnum.TopLeft,
		(CompositionGridEnum.GoldenTriangle, CompositionRuleEnum.GoldenTriangleBottomLeft) => CompositionGridCornerEnum.BottomLeft,
		_ => CompositionGridCornerEnum.None
	};

	/// <summary>Applies preview mirror flips to a corner.</summary>
	public static CompositionGridCornerEnum Flip(CompositionGridCornerEnum corner, bool flipHorizontal, bool flipVertical)
	{
		// None has neither side, so without this return both flags would read false and Create
		// would turn it into BottomRight.
		if (corner == CompositionGridCornerEnum.None)
			return corner;
		bool left = IsLeft(corner);
		bool top = IsTop(corner);
		if (flipHorizontal)
			left = !left;
		if (flipVertical)
			top = !top;
		return Create(left, top);
	}

	/// <summary>Rotates a corner counterclockwise in screen/display coordinates.</summary>
	public static CompositionGridCornerEnum RotateCounterClockwise(CompositionGridCornerEnum corner, int angle)
	{
		// Whole quarter turns only, truncated toward zero and folded into 0..3: -90 gives -1, then
		// (-1 + 4) % 4 = 3 counterclockwise turns, the same as one clockwise turn; 135 gives 1.
		int quarterTurns = ((angle / 90) % 4 + 4) % 4;
		for (int i = 0; i < quarterTurns; i++)
		{
			corner = corner switch
			{
				CompositionGridCornerEnum.TopLeft => CompositionGridCornerEnum.BottomLeft,
				CompositionGridCornerEnum.BottomLeft => CompositionGridCornerEnum.BottomRight,
				CompositionGridCornerEnum.BottomRight => CompositionGridCornerEnum.TopRight,
				CompositionGridCornerEnum.TopRight => CompositionGridCornerEnum.TopLeft,
				_ => corner
			};
		}
		return corner;
	}

	/// <summary>Returns the mirror transform that moves a preview wire pivot from one corner to another.</summary>
	public static (bool, bool) GetMirror(CompositionGridCornerEnum from, CompositionGridCornerEnum to)
	{
		if (from == CompositionGridCornerEnum.None || to == CompositionGridCornerEnum.None)
			return (false, false);
		// Each flag is true when that axis differs, in Flip's (horizontal, vertical) order, so
		// Flip(from, both flags) returns to; TopLeft to BottomRight gives (true, true).
		return (IsLeft(from) != IsLeft(to), IsTop(from) != IsTop(to));
	}

	private static bool IsLeft(CompositionGridCornerEnum corner) => corner is CompositionGridCornerEnum.TopLeft or CompositionGridCornerEnum.BottomLeft;

	private static bool IsTop(CompositionGridCornerEnum corner) => corner is CompositionGridCornerEnum.TopLeft or CompositionGridCornerEnum.TopRight;

	/// <summary>
	/// Inverse of IsLeft and IsTop; it never yields None.
	/// </summary>
	private static CompositionGridCornerEnum Create(bool isLeft, bool isTop)
	{
		if (isTop)
			return isLeft ? CompositionGridCornerEnum.TopLeft : CompositionGridCornerEnum.TopRight;
		return isLeft ? CompositionGridCornerEnum.BottomLeft : CompositionGridCornerEnum.BottomRight;
	}
}
