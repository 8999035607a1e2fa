/*
 * Orders catalog nodes for display by one of five criteria: stored order, natural name order,
 * folder creation date, last image edit time or image count. SetComparerSettings stores the
 * criterion and direction on the instance, and Compare reads them on every call, so they must be
 * set before a sort uses the comparer. Compare picks the criterion and negates the result for
 * descending order. Names are compared by the Windows shell's logical string comparison.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.Comparers;

public class CatalogNodeComparers : IComparer<CatalogNodeModel>
{
    /// <summary>
    /// Until SetComparerSettings runs, both fields keep their zero values, and the zero value of
    /// ListSortDirection is Ascending.
    /// </summary>
    private NodeSortTypeEnum _sortType;
    private ListSortDirection _direction;

    public void SetComparerSettings(NodeSortTypeEnum sortType, ListSortDirection direction)
    {
        _sortType = sortType;
        _direction = direction;
    }

    public int CompareByCreationDate(CatalogNodeModel x, CatalogNodeModel y)
    {
        // Only a pair of folders is compared by date. Folders sort before other nodes, and two
        // non-folder nodes are equal.
        int result = 0;

        if (x is FolderNodeModel folderX && y is FolderNodeModel folderY)
        {
            result = DateTime.Compare(folderX.CreationDate, folderY.CreationDate);
        }
        else if (x is FolderNodeModel)
        {
            result = -1;
        }
        else if (y is FolderNodeModel)
        {
            result = 1;
        }

        return result;
    }

    private int CompareByEditDate(CatalogNodeModel x, CatalogNodeModel y)
    {
        // A node with no edited image counts as timestamp 0, so it sorts before edited nodes in
        // ascending order.
        var lastEditImageModelX = x.GetLastEditImage();
        var lastEditImageModelY = y.GetLastEditImage();
        var lastEditX = lastEditImageModelX?.LastEditTimestamp ?? 0L;
        var lastEditY = lastEditImageModelY?.LastEditTimestamp ?? 0L;

        int diff = lastEditX.CompareTo(lastEditY);
        if (diff == 0)
        {
            var imagesCountX = x.GetImagesCount();
            var imagesCountY = y.GetImagesCount();

            // On equal timestamps, counts decide only when a side has no images: X with 0 and Y
            // with 5 gives -1. Two non-empty nodes stay equal.
            if (imagesCountX == 0 || imagesCountY == 0)
            {
                diff = imagesCountX.CompareTo(imagesCountY);
            }
        }

        return diff;
    }

    public int Compare(CatalogNodeModel? x, CatalogNodeModel? y)
    {
        int result = 0;

        // If either argument is null, the result is 0, so null never sorts apart from other nodes.
        if (x != null && y != null)
        {
            // A sort type with no matching case leaves result at 0, which makes all nodes equal.
            switch (_sortType)
            {
                case NodeSortTypeEnum.InternalOrder:
                    result = x.Order.CompareTo(y.Order);
                    break;
                case NodeSortTypeEnum.ByName:
                    result = StringComparer.CompareStings(x.Name, y.Name);
                    break;
                case NodeSortTypeEnum.ByDate:
                    result = CompareByCreationDate(x, y);
                    break;
                case NodeSortTypeEnum.ByEditDate:
                    result = CompareByEditDate(x, y);
                    break;
                case NodeSortTypeEnum.ByItemCount:
                    result = x.GetImagesCount().CompareTo(y.GetImagesCount());
                    break;
            }

            if (this._direction == ListSortDirection.Descending)
            {
                result *= -1;
            }
        }

        return result;
    }
}

public static class StringComparer
{
    /// <summary>
    /// The call compares runs of digits as numbers, so "img2" sorts before "img10". The DLL exists
    /// only on Windows.
    /// </summary>
    [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
    private static extern int StrCmpLogicalW(string x, string y);

    public static int CompareStings(string x, string y)
    {
        return StrCmpLogicalW(x, y);
    }
}
