/*
 * Registers the two HDR merge pages, brackets and processing, in a shared key-to-view-type map;
 * TryAdd leaves any key already present untouched, so an earlier registration for the same key
 * wins.
 */
using System;
using System.Collections.Generic;
using Luminar.UI.Interfaces;
using Luminar.UI.Models;
using Luminar5.UI.Views.RightPanel.Library.HdrMerge;

namespace Luminar5.UI.Models.Navigation
{
    /// <summary>
    /// Refers to all the HDR Merge wizards
    /// </summary>
    public class HdrMergeViewAssociation : IHdrMergeViewAssociation
    {
        public void AssociateViews(Dictionary<string, Type> keys)
        {
            keys.TryAdd(HdrMergeViews.HDRBrackets, typeof(HdrMergeBracketsView));
            keys.TryAdd(HdrMergeViews.Processing, typeof(HdrMergeProcessingView));
        }
    }
}
