/*
 * Orders bracket items by ascending EV; any pair with a null item compares as -1, ranking x first.
 */
using System.Collections.Generic;
using Luminar.DAM.Core.Extensions.Interfaces;

namespace Luminar5.UI.Models.Panorama.HDRPanorama;

public class ItemEVComparer : IComparer<IBracketExtensionItem>
{
    public int Compare(IBracketExtensionItem x, IBracketExtensionItem y)
    {
        if (x != null && y != null)
        {
            return x.EV.CompareTo(y.EV);
        }

        return -1;
    }
}
