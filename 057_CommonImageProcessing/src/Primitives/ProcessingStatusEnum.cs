namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Start is 0 and is the default value.
/// </summary>
public enum ProcessingStatusEnum
{
    Start,
    Finish
}
