namespace Common.ImageProcessing.Primitives;

/// <summary>
/// A framework the image engine runs on and its version; equal when all three parts are equal, so
/// saved and current lists compare with SequenceEqual.
/// </summary>
public record FrameworkVersion(string Name, string Version, FrameworkCategory Category);
