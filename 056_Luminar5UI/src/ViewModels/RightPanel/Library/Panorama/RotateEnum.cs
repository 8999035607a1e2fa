namespace Luminar5.UI.ViewModels.RightPanel.Library.Panorama;

/// <summary>
/// The edge or corner of the panorama canvas where a drag rotates the panorama; None away from them.
/// </summary>
public enum RotateEnum
{
    None,
    Up,
    Down,
    Left,
    Right,
    UpLeft,
    UpRight,
    DownLeft,
    DownRight
}
