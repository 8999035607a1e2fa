namespace Cropping.Enums;

/// <summary>
/// The handle of a crop or transform frame that the pointer holds: a corner, a side, either half
/// of a corner handle, the whole frame (Move), or none.
/// </summary>
public enum PointPositionEnum
{
  None,
  Move,
  TopLeft,
  Top,
  TopRight,
  Right,
  BottomRight,
  Bottom,
  BottomLeft,
  Left,
  UpLeft,
  UpRight,
  RightUp,
  RightDown,
  DownRight,
  DownLeft,
  LeftDown,
  LeftUp,

  // Short names of the corners and sides.
  TL = TopLeft,
  T = Top,
  TR = TopRight,
  R = Right,
  BR = BottomRight,
  B = Bottom,
  BL = BottomLeft,
  L = Left
}
