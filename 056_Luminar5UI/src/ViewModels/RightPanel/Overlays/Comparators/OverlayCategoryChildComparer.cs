/*
 * Orders a category's children so that an add-new entry comes first and overlay view models follow
 * the wrapped comparer's order.
 */
using System;
using System.Collections.Generic;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Base;
using Luminar5.UI.ViewModels.RightPanel.Overlays.UserOverlays;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.Comparators
{
    internal class OverlayCategoryChildComparer : IComparer<IDisposable>
    {
        private readonly IComparer<BaseOverlayViewModel> _comparer;

        public OverlayCategoryChildComparer(IComparer<BaseOverlayViewModel> comparer)
        {
            _comparer = comparer;
        }

        public int Compare(IDisposable x, IDisposable y)
        {
            if (x is AddNewOverlayViewModel)
            {
                return -1;
            }

            if (x is BaseOverlayViewModel overlayX &&
                y is BaseOverlayViewModel overlayY)
            {
                return _comparer.Compare(overlayX, overlayY);
            }

            // Any pair that is not two overlay view models, where x is not an add-new entry,
            // returns 1.
            return 1;
        }
    }
}
