/*
 * Rotation direction, with None = 0 meaning no turn.
 */
namespace Common.Infrastructure.Enums.FlipRotate
{
    public enum RotateDirection
    {
        None = 0,
        Clockwise = 1,
        CounterClockwise = 2,
    }
}
