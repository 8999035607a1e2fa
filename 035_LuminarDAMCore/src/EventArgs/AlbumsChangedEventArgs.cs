/*
 * Reports album changes as three lists: added, removed and updated. HasChanges is true when at
 * least one of them has items.
 */
namespace Luminar.DAM.Core.EventArgs;

using System.Collections.Generic;
using Common.Infrastructure.Extensions;
using Common.Web.Cloud.DataModels;

public class AlbumsChangedEventArgs
{
    public List<PortfolioAlbum> AddedAlbums { get; }
    public List<PortfolioAlbum> RemovedAlbums { get; }
    public List<PortfolioAlbum> UpdatedAlbums { get; }

    public bool HasChanges => AddedAlbums.HasItems() || RemovedAlbums.HasItems() || UpdatedAlbums.HasItems();

    public AlbumsChangedEventArgs(List<PortfolioAlbum> added, List<PortfolioAlbum> removed, List<PortfolioAlbum> updated)
    {
        AddedAlbums = added;
        RemovedAlbums = removed;
        UpdatedAlbums = updated;
    }
}
