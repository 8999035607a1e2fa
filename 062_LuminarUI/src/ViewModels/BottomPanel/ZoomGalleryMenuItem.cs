/*
 * Pairs a display name with a preferred gallery item height, with no behavior.
 */
using Common.MVVM;
using Luminar.DAM.Core.Enums;

namespace Luminar.UI.ViewModels.BottomPanel
{
    public class ZoomGalleryMenuItem
    {
        public string Name { get; set; }
        public PreferredItemHeightEnum PreferredItemHeight { get; set; }
    }
}
