using System.Collections.Generic;
using Common.Core.DataModels;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// The groups presets are filed in: the standard groups shipped with the program and the groups added from preset packs.
    /// </summary>
    public interface IGroupPresetNamesCollection
    {
        /// <summary>
        /// The standard groups' ids and the names of their folders under the program's looks folder.
        /// </summary>
        IEnumerable<KeyValuePair<int, string>> GetMainDirectoryNames();

        /// <summary>
        /// Adds a group and gives its id, or -1 when a group of that name already exists.
        /// </summary>
        int Add(string name, bool isStandartPreset, bool isHidden, bool isCanDelete, string pathToImage, string pathToPresetsGroup);

        void Remove(GroupPreset group);

        GroupPreset GetGroup(string name);

        IEnumerable<GroupPreset> GetAllGroupPresets();

        string GetGroupDisplayName(string name);
    }
}
