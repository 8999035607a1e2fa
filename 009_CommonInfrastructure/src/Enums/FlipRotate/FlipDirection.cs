/*
 * Names the two axes an image can be flipped along.
 */
namespace Common.Infrastructure.Enums.FlipRotate
{
    public enum FlipDirection
    {
        Vertical,
        Horizontal
    }
}
