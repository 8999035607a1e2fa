using System.ComponentModel;

namespace Luminar.DAM.Infrastructure.Enums;

/// <summary>
/// The first member is zero, so default-constructed node sort settings use CustomOrder.
/// </summary>
public enum NodeSortTypeEnum
{
    [Description("Custom Order")]
    CustomOrder,
    
    [Description("Name")]
    Name,
    
    [Description("Creation Date")]
    CreationDate,
    
    [Description("Recently Updated")]
    RecentlyUpdated,
    
    [Description("Photo Count")]
    PhotoCount,
    [Description("Date Added")]
    DateAdded,

    /// <summary>
    /// The same orders under the names the node comparer uses.
    /// </summary>
    InternalOrder = CustomOrder,
    ByName = Name,
    ByDate = CreationDate,
    ByEditDate = RecentlyUpdated,
    ByItemCount = PhotoCount,
    // The user's own order, in which no direction applies.
    Manual = CustomOrder
}
