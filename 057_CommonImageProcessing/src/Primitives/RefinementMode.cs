/*
 * Four refinement modes with explicit values; None is 0 and so the default.
 */
namespace Common.ImageProcessing.Primitives;

public enum RefinementMode
{
    None = 0,
    Object = 1,
    Transition = 2,
    Background = 3
}
