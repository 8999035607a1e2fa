namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Input of a generative request, handed out through RequestGenerated.
/// </summary>
public readonly struct RequestInput
{
}
