namespace Luminar5.Core.Overlays.Models;

/// <summary>
/// Origin of an overlay; the factory has a fixed category for XMembership and Purchased.
/// </summary>
public enum OverlayType
{
    XMembership,
    Purchased,
    User,
    Free
}
