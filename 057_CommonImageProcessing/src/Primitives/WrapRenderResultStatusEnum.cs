namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Explicit values, with OK = 0 as the default.
/// </summary>
public enum WrapRenderResultStatusEnum
{
    OK = 0,
    RENDER_ERROR = 1,
    // The names the composers and their callers use.
    NoError = OK,
    Success = OK,
    StatusOK = OK,
    General = RENDER_ERROR
}
