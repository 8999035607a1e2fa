/*
 * Represents a fixed marketplace section as a catalog node that holds no images and accepts no
 * changes. The section value supplies the node id, the display name and the navigation module to
 * open. An unknown section gets an empty name and the catalog module. Every image, shortcut, child
 * node, rename and cache operation is overridden to do nothing or return false, and drops are
 * never allowed.
 */
using Common.Infrastructure.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;

namespace Luminar.DAM.Core.Models.Nodes;

public class MarketplaceSectionNodeModel : CatalogNodeModel
{
    public MarketplaceSectionNodeModel(MarketplaceSectionEnum section, INodeManager nodeManager,
        ContainerEventManager containerEventManager) : base(null, nodeManager, containerEventManager)
    {
        Section = section;
    }


    public MarketplaceSectionEnum Section { get; }

    /// <summary>
    /// The id is the section's numeric enum value, so two nodes for the same section share an id.
    /// </summary>
    public override long Id => (int)Section;

    public override string Name => GetName(Section);

    public override NodeTypeEnum NodeType => NodeTypeEnum.MarketplaceSection;

    /// <summary>
    /// Images from child nodes are never shown under this node.
    /// </summary>
    protected override bool ShowChildImages => false;

    public NavigationToViewEnum Module => GetModule();


    private NavigationToViewEnum GetModule()
    {
        return Section switch
        {
            MarketplaceSectionEnum.Tutorials => NavigationToViewEnum.VideoTutorials,
            MarketplaceSectionEnum.SharePortfolio => NavigationToViewEnum.SharePortfolio,
            MarketplaceSectionEnum.CreativeLibrary => NavigationToViewEnum.Marketplace,
            MarketplaceSectionEnum.InviteFriends => NavigationToViewEnum.InviteFriends,
            _ => NavigationToViewEnum.Catalog
        };
    }

    public override void RemoveFromCache()
    {
    }

    public override Task BindImagesToNodeAsync(List<IDAMImageModel> images)
    {
        return Task.CompletedTask;
    }

    public override void UnbindImagesFromNode(List<IDAMImageModel> images)
    {
    }

    public override void CreateChildNode()
    {
    }

    public override void AddToShortcuts(DBCoreWinWrapper.DBFavoriteAliasWrapper alias)
    {
    }

    public override void RemoveFromShortcuts()
    {
    }

    public override bool GetIsDropAllowed()
    {
        return false;
    }

    protected override bool CanAddImage(IDAMImageModel? imageModel)
    {
        return false;
    }

    /// <summary>
    /// Renaming reports failure through an already completed task.
    /// </summary>
    protected override Task<bool> CreateRenameTask(string newName)
    {
        return Task.FromResult(false);
    }

    private static string GetName(MarketplaceSectionEnum section)
    {
        return section switch
        {
            MarketplaceSectionEnum.Tutorials => "Tutorials",
            MarketplaceSectionEnum.SharePortfolio => "Learn Photography",
            MarketplaceSectionEnum.CreativeLibrary => "Creative Library",
            MarketplaceSectionEnum.InviteFriends => "Invite Friends",
            _ => string.Empty
        };
    }
}
