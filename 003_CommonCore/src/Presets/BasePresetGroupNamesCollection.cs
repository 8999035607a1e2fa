using System;
using System.Collections.Generic;
using System.Linq;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Infrastructure.Common.Extensions;

namespace Common.Core.Presets
{
    /// <summary>
    /// The preset groups of a program: the standard ones, one for each value of TPacks, and the
    /// groups added afterwards.
    /// </summary>
    public abstract class BasePresetGroupNamesCollection<TPacks> : IGroupPresetNamesCollection
        where TPacks : Enum
    {
        protected abstract List<GroupPreset> Data { get; }

        protected abstract string GetFolderName(TPacks packs);

        protected abstract string GetResourceImageName(TPacks packs);

        /// <summary>
        /// The standard group of a pack: its id is the pack's value, its name the pack's
        /// description; it is shown and cannot be deleted.
        /// </summary>
        protected GroupPreset CreateGroup(TPacks packs)
        {
            return new GroupPreset(Convert.ToInt32(packs), packs.GetDescription(), true, false, false,
                GetResourceImageName(packs), GetFolderName(packs));
        }

        public IEnumerable<KeyValuePair<int, string>> GetMainDirectoryNames()
        {
            return Data.Where(x => x.IsStandartPreset)
                .Select(x => new KeyValuePair<int, string>(x.Id, x.PathToPresetsGroup));
        }

        public int Add(string name, bool isStandartPreset, bool isHidden, bool isCanDelete, string pathToImage,
            string pathToPresetsGroup)
        {
            if (GetGroup(name) != null)
            {
                return -1;
            }

            var id = Data.Count == 0 ? 1 : Data.Max(x => x.Id) + 1;
            Data.Add(new GroupPreset(id, name, isStandartPreset, isHidden, isCanDelete, pathToImage, pathToPresetsGroup));
            return id;
        }

        public void Remove(GroupPreset group)
        {
            Data.Remove(group);
        }

        public GroupPreset GetGroup(string name)
        {
            return Data.FirstOrDefault(x => x.Name == name);
        }

        public IEnumerable<GroupPreset> GetAllGroupPresets()
        {
            return Data;
        }

        public string GetGroupDisplayName(string name)
        {
            return GetGroup(name)?.Name ?? name;
        }
    }
}
