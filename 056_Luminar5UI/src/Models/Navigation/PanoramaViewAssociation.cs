/*
 * Fills a shared key-to-type map with the five panorama wizard pages: trim, projection, crop, HDR
 * brackets and final preview. TryAdd skips keys already present, so the first association to
 * register a key decides which view type it maps to.
 */
using System;
using System.Collections.Generic;
using Luminar.UI.Interfaces;
using Luminar.UI.Models;
using Luminar5.UI.Views.RightPanel.Library.Panorama;

namespace Luminar5.UI.Models.Navigation
{
    /// <summary>
    /// Refers to panorama wizard
    /// </summary>
    public class PanoramaViewAssociation : IPanoramaViewAssociation
    {
        public void AssociateViews(Dictionary<string, Type> keys)
        {
            keys.TryAdd(PanoramaViews.Trim, typeof(PanoramaTrimView));
            keys.TryAdd(PanoramaViews.Projection, typeof(PanoramaProjectionView));
            keys.TryAdd(PanoramaViews.Crop, typeof(PanoramaCropView));
            keys.TryAdd(PanoramaViews.HDRBrackets, typeof(PanoramaHDRBracketsView));
            keys.TryAdd(PanoramaViews.FinalPreview, typeof(PanoramaFinalPreviewView));
        }
    }
}
