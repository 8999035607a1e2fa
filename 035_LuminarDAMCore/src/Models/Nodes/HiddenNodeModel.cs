/*
 * Defines a calendar node that always reports itself invisible but hideable, with an empty name
 * and name format; its base gets zero and the current local time, and the images filter may be
 * omitted.
 */
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models.Filtering;


namespace Luminar.DAM.Core.Models.Nodes;

/// <summary>
/// A model that represent a hidden node in the catalog.
/// </summary>
public class HiddenNodeModel : CalendarNodeModel
{
    protected override string NameStringFormat => "";

    public override string Name { get; }

    public override bool CanBeHidden => true;

    public override bool IsVisible => false;

    public HiddenNodeModel(
        CatalogNodeModel parent,
        INodeManager nodeManager,
        ContainerEventManager containerEventManager,
        Func<CatalogNodeModel, CatalogNodeImagesFilter> imagesFilter = null) : base(
            0,
            DateTime.Now,
            parent,
            nodeManager,
            containerEventManager,
            imagesFilter)
    {
        // Name has only a getter, so it stays empty for the node's lifetime.
        Name = string.Empty;
    }
}
