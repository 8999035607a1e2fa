using System.Collections.ObjectModel;
using Common.Infrastructure.MenuItems;
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;

namespace Luminar.Filters.ViewModels.BaseEffects
{
    /// <summary>
    /// A filter panel's button with a title that opens a menu; the menu's items are made when first
    /// shown and made again when they are reset.
    /// </summary>
    public abstract class DropDownButtonViewModel : BaseFilterItem
    {
        private string _title;
        private ObservableCollection<ICommonMenuItem> _menuItems;
        private DelegateCommand _dropDownOpenCommand;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public ObservableCollection<ICommonMenuItem> MenuItems => _menuItems ??= GetMenuItems();

        /// <summary>
        /// Opening the menu lets the items be brought up to date first.
        /// </summary>
        public virtual DelegateCommand DropDownOpenCommand => _dropDownOpenCommand ??= new DelegateCommand(OnUpdateItems);

        protected abstract ObservableCollection<ICommonMenuItem> GetMenuItems();

        protected virtual void OnUpdateItems()
        {
        }

        protected void ResetMenuItems()
        {
            _menuItems = GetMenuItems();
            RaisePropertyChanged(nameof(MenuItems));
        }
    }
}
