using System.Collections.Generic;

namespace Common.ImageProcessing.Primitives;

/// <summary>Search criteria for composition suggestions. Stateless — no crop "current" state.</summary>
public class CompositionSearchRequest
{
	/// <summary>
	/// Target aspect ratio; <see cref="AutoAspect"/> (-1, -1) detects it from the image.
	/// When <see cref="Straighten"/> is true this must be an explicit size, or the search fails.
	/// </summary>
	public DoubleSize Aspect { get; set; } = AutoAspect;

	/// <summary>Also search straightened (rotated) crops. Needs an explicit <see cref="Aspect"/>.</summary>
	public bool Straighten { get; set; }

	/// <summary>Sentinel meaning "detect the aspect ratio from the image".</summary>
	public static readonly DoubleSize AutoAspect = new DoubleSize(-1, -1);

	/// <summary>Longest side of the analysis working image.</summary>
	public int AnalysisMaxSide { get; set; } = 1024;

	/// <summary>Longest side of each preview thumbnail.</summary>
	public int PreviewMaxSide { get; set; } = 320;

	/// <summary>Alternative compositions kept per rule.</summary>
	public int MaxVariations { get; set; } = 3;

	/// <summary>Best suggestions to return overall.</summary>
	public int MaxTotal { get; set; } = 12;

	/// <summary>Allow the analysis image to share the caller's image pixels when the requested size equals the source size.</summary>
	public bool ReuseAnalysisImage { get; set; }
}

/// <summary>Outcome of a composition search. Suggestions are never partial (all-or-cancel).</summary>
public class CompositionSearchResult
{
	/// <summary>Id of the request this result belongs to (ordering / updated-event filtering).</summary>
	public ulong RequestId { get; set; }

	/// <summary>Status of the search.</summary>
	public CompositionSearchStatusEnum Status { get; set; } = CompositionSearchStatusEnum.Failed;

	/// <summary>Error detail when <see cref="Status"/> is Failed; otherwise empty.</summary>
	public string Error { get; set; } = string.Empty;

	/// <summary>Number of suggestions actually kept (may be zero).</summary>
	public int RankedCount { get; set; }

	/// <summary>Full-image pixel size of the unrotated canvas; crop boxes are in this space, top-left origin.</summary>
	public IntSize CanvasSize { get; set; }

	/// <summary>Ranked suggestions, best first.</summary>
	public IReadOnlyList<CompositionSuggestion> Suggestions { get; set; } = System.Array.Empty<CompositionSuggestion>();

	/// <summary>Creates a failed result carrying only the error and request id.</summary>
	public static CompositionSearchResult CreateFailed(ulong requestId, string error) => new CompositionSearchResult { RequestId = requestId, Error = error };
}

/// <summary>One ranked composition suggestion (plain data; serialize it freely for IPC).</summary>
public class CompositionSuggestion
{
	/// <summary>Crop box + straighten angle, in full-image pixel space (crop.Image is never set).</summary>
	public ICropAdjustment? Crop { get; set; }

	/// <summary>Which composition rule produced this suggestion.</summary>
	public CompositionRuleEnum Rule { get; set; }

	/// <summary>Which composition grid the rule belongs to.</summary>
	public CompositionGridEnum Grid { get; set; }

	/// <summary>Rendered preview of the cropped region; null when ImageKit has no image processor.</summary>
	public ICommonImageInfo? Preview { get; set; }
}
