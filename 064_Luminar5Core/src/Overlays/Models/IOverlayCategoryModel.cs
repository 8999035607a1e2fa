/*
 * A category of overlays, with its children, packs and localized texts. Events fire as children
 * are added or removed. AddChild and RemoveChild are internal, so only this assembly changes
 * membership.
 */
namespace Luminar5.Core.Overlays.Models;

public interface IOverlayCategoryModel
{
    Guid Guid { get; }

    IReadOnlyCollection<IOverlayModel> Children { get; }

    IReadOnlyCollection<OverlayPack> Packs { get; }

    string LocalizedName { get; }

    OverlayType OverlayType { get; }

    string LocalizedDescription { get; }

    public event Action<IOverlayModel>? ChildAdded;
    public event Action<IOverlayModel>? ChildRemoved;

    internal bool RemoveChild(IOverlayModel overlayModel);
    internal void AddChild(IOverlayModel overlay);

    void AddOverlayToImage(IOverlayModel overlayModel);

    void GoToShop();
}
