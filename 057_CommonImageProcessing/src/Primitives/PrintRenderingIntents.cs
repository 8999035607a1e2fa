using System;

namespace Common.ImageProcessing.Primitives;

/// <summary>Print soft proofing rendering intent</summary>
[Serializable]
public enum PrintRenderingIntents
{
	/// <summary>Perceptual rendering intent (softer gamut compression)</summary>
	Perceptual = 0,
	/// <summary>Relative colorimetric rendering intent (default, best for photos)</summary>
	Relative = 1
}
