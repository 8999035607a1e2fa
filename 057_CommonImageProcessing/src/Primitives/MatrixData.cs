namespace Common.ImageProcessing.Primitives;

/// <summary>
/// A layer's placement transform; a layer may have none, so it is a class that can be null.
/// </summary>
public class MatrixData
{
}
