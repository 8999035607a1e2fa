/*
 * Orders overlay categories by a fixed list of types: Pro, Grain, Flare, then User.
 */
using System.Collections.Generic;
using Luminar5.Core.Overlays.Models;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Base;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.Comparators
{
    internal class OverlayCategoryComparer : IComparer<BaseOverlayCategoryViewModel>
    {
        private readonly List<OverlayType> _overlayTypeOrder = new()
        {
            OverlayType.Pro,
            OverlayType.Grain,
            OverlayType.Flare,
            OverlayType.User
        };
        public int Compare(BaseOverlayCategoryViewModel x, BaseOverlayCategoryViewModel y)
        {
            if (x == null || y == null)
            {
                return -1;
            }

            // A type missing from the list gets index -1 and so sorts before Pro. For example,
            // Grain (1) against Flare (2) gives -1.
            var xIndex = _overlayTypeOrder.IndexOf(x.CategoryModel.OverlayType);
            var yIndex = _overlayTypeOrder.IndexOf(y.CategoryModel.OverlayType);

            return xIndex.CompareTo(yIndex);
        }
    }
}
