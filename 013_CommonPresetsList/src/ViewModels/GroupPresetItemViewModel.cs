using Common.Core.DataModels;

namespace Common.PresetsList.ViewModels
{
    /// <summary>
    /// One looks group in the group list, under the name it is shown by.
    /// </summary>
    public class GroupPresetItemViewModel
    {
        public GroupPresetItemViewModel(GroupPreset group, string name)
        {
            Group = group;
            Name = name;
        }

        public GroupPreset Group { get; }

        public int IdGroup => Group.Id;

        public string Name { get; }
    }
}
