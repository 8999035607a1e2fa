using System;

namespace Common.ImageProcessing.Primitives;

/// <summary>The type of sharpen combination</summary>
[Serializable]
public enum SharpenTypes
{
	/// <summary>None</summary>
	None = 0,
	/// <summary>Low</summary>
	Low = 1,
	/// <summary>Medium</summary>
	Medium = 2,
	/// <summary>High</summary>
	High = 3
}
