/*
 * Sorts overlay view models newest first by comparing y's file creation time with x's, so the
 * later file compares as less.
 */
using System;
using System.Collections.Generic;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Base;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.Comparators
{
    internal class OverlayCreationTimeComparer : IComparer<BaseOverlayViewModel>
    {
        public int Compare(BaseOverlayViewModel x, BaseOverlayViewModel y)
        {
            var xTime = x.OverlayModel.FileInfo.CreationTime;
            var yTime = y.OverlayModel.FileInfo.CreationTime;
            
            return yTime.CompareTo(xTime);
        }
    }
}
