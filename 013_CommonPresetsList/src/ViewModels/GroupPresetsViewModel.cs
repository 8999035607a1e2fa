using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Core.DataModels;
using Common.MVVM;
using Common.PresetsList.Models;
using Prism.Commands;

namespace Common.PresetsList.ViewModels
{
    /// <summary>
    /// The looks groups to choose from. A group the user picks is handed to SelectedGroupChanged; a
    /// group selected by the list itself (SelectGroupInUi) is only shown.
    /// </summary>
    public class GroupPresetsViewModel : ObservableItem
    {
        private readonly PresetsListModel _model;
        private GroupPresetItemViewModel _selectedGroup;
        private DelegateCommand<GroupPresetItemViewModel> _deleteGroupCommand;

        public GroupPresetsViewModel(PresetsListModel model)
        {
            _model = model ?? throw new ArgumentNullException(nameof(model));
            SetGroupsPreset(_model.GetGroups());
        }

        public Action<int> SelectedGroupChanged { get; set; }

        public Action<GroupPreset> DeleteGroup { get; set; }

        public ObservableCollection<GroupPresetItemViewModel> Groups { get; } = new ObservableCollection<GroupPresetItemViewModel>();

        public GroupPresetItemViewModel SelectedGroup
        {
            get => _selectedGroup;
            set
            {
                if (_selectedGroup != value)
                {
                    _selectedGroup = value;
                    RaisePropertyChanged(() => SelectedGroup);
                    if (value != null)
                    {
                        SelectedGroupChanged?.Invoke(value.IdGroup);
                    }
                }
            }
        }

        /// <summary>
        /// Only a group that may be deleted, such as an imported pack, can be.
        /// </summary>
        public DelegateCommand<GroupPresetItemViewModel> DeleteGroupCommand =>
            _deleteGroupCommand ?? (_deleteGroupCommand = new DelegateCommand<GroupPresetItemViewModel>(
                group => DeleteGroup?.Invoke(group.Group),
                group => group != null && group.Group.IsCanDelete));

        /// <summary>
        /// The selection keeps its group. When that group is gone, the old item stays selected
        /// until the list selects another, so its id still leads to the default group.
        /// </summary>
        internal void SetGroupsPreset(IEnumerable<GroupPreset> groups)
        {
            Groups.Clear();
            foreach (var group in groups)
            {
                Groups.Add(new GroupPresetItemViewModel(group, _model.GetGroupDisplayName(group.Name)));
            }

            ShowSelected(Groups.FirstOrDefault(g => g.IdGroup == _selectedGroup?.IdGroup) ?? _selectedGroup);
        }

        /// <summary>
        /// An id that no group has, one the model replaced by its default group, shows the group
        /// the model has loaded.
        /// </summary>
        internal void SelectGroupInUi(int idGroup)
        {
            ShowSelected(Groups.FirstOrDefault(g => g.IdGroup == idGroup)
                         ?? Groups.FirstOrDefault(g => g.IdGroup == _model.GetSelectedPresetGroup()));
        }

        private void ShowSelected(GroupPresetItemViewModel group)
        {
            _selectedGroup = group;
            RaisePropertyChanged(() => SelectedGroup);
        }
    }
}
