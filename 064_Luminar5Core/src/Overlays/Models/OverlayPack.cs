/*
 * Groups overlays under a title; OverlayCategoryModel flattens the Children of its packs into its
 * own child list.
 */
using System.Collections.Generic;

namespace Luminar5.Core.Overlays.Models
{
    public class OverlayPack
    {
        public string Title { get; set; }
        
        public IEnumerable<IOverlayModel> Children { get; set; }
        public OverlayPack(string title, IEnumerable<IOverlayModel> children)
        {
            Children = children;
            Title = title;
        }
    }
}
