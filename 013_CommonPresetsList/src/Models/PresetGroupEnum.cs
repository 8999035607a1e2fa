namespace Common.PresetsList.Models
{
    /// <summary>
    /// Ids of the looks groups that the preset storage fills itself rather than from a folder.
    /// </summary>
    public enum PresetGroupEnum
    {
        /// <summary>
        /// Every standard and user look.
        /// </summary>
        All = 1,
        User = 2,
        Favorite = 3
    }
}
