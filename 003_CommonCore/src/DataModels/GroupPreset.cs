/*
 * Immutable description of a preset group: its id, name, visibility, whether it is standard and
 * deletable, its image path and its folder path.
 */
namespace Common.Core.DataModels
{
    public class GroupPreset
    {
        public int Id { get; }
        public string Name { get; }
        public bool IsHidden { get; }
        public bool IsCanDelete { get; }

        public bool IsStandartPreset { get; }
        public string PathToImage { get; }
        public string PathToPresetsGroup { get; }

        /// <summary>
        /// The parameter order puts isStandartPreset before isHidden, which differs from the
        /// property order; pathToPresetsGroup defaults to an empty string.
        /// </summary>
        public GroupPreset(int id, string name, bool isStandartPreset, bool isHidden, bool isCanDelete, string pathToImage,
            string pathToPresetsGroup = "")
        {
            Id = id;
            Name = name;
            IsHidden = isHidden;
            IsStandartPreset = isStandartPreset;
            IsCanDelete = isCanDelete;
            PathToImage = pathToImage;
            PathToPresetsGroup = pathToPresetsGroup;
        }
    }
}
