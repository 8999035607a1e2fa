namespace Luminar5.Core.Overlays.Models;

/// <summary>
/// Origin of an overlay; the factory has a fixed category for XMembership and Purchased.
/// </summary>
public enum OverlayType
{
    XMembership,
    Purchased,
    User,
    Free,
    /// <summary>
    /// The names the overlays panel gives the membership collections, the purchased packs and the
    /// free overlays.
    /// </summary>
    Collection = XMembership,
    Pack = Purchased,
    Generic = Free,
    /// <summary>
    /// Category kinds the panel orders first; no loader makes them.
    /// </summary>
    Pro,
    Grain,
    Flare
}
