using Luminar.DAM.Core.Enums;

namespace Luminar.DAM.Core.Helpers
{
    /// <summary>
    /// The gallery's zoom as the number of thumbnails a row holds: the larger the thumbnails, the
    /// fewer in a row.
    /// </summary>
    public static class PreferredItemHeightHelper
    {
        public static int ToCellsInRowCount(this PreferredItemHeightEnum preferredHeight)
        {
            return preferredHeight switch
            {
                PreferredItemHeightEnum.Small => 8,
                PreferredItemHeightEnum.Medium => 6,
                PreferredItemHeightEnum.Large => 4,
                _ => 2
            };
        }
    }
}
