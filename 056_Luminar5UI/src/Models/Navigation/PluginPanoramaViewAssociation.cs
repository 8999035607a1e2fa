/*
 * Maps the five panorama wizard keys to view types, using PluginPanoramaHDRBracketsView for the
 * HDR brackets step. Because TryAdd never overwrites, whichever association fills a given map
 * first decides each key's view type.
 */
using System;
using System.Collections.Generic;
using Luminar.UI.Interfaces;
using Luminar.UI.Models;
using Luminar5.UI.Views.RightPanel.Library.Panorama;

namespace Luminar5.UI.Models.Navigation
{
    public class PluginPanoramaViewAssociation : IPanoramaViewAssociation
    {
        public void AssociateViews(Dictionary<string, Type> keys)
        {
            keys.TryAdd(PanoramaViews.Trim, typeof(PanoramaTrimView));
            keys.TryAdd(PanoramaViews.Projection, typeof(PanoramaProjectionView));
            keys.TryAdd(PanoramaViews.Crop, typeof(PanoramaCropView));
            keys.TryAdd(PanoramaViews.HDRBrackets, typeof(PluginPanoramaHDRBracketsView));
            keys.TryAdd(PanoramaViews.FinalPreview, typeof(PanoramaFinalPreviewView));
        }
    }
}
