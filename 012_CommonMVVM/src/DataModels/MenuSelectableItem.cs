using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Common.Infrastructure.MenuItems;

namespace Common.MVVM.DataModels
{
    /// <summary>
    /// A menu entry that runs its command when chosen.
    /// </summary>
    public class MenuSelectableItem : ObservableItem, ICommonMenuItem
    {
        private bool _isChecked;
        private readonly FrameworkElement _imageControl;

        public MenuSelectableItem(string name, ICommand command)
        {
            Name = name;
            Command = command;
        }

        /// <summary>
        /// An entry named by its caption, with the shortcut text shown beside it.
        /// </summary>
        public MenuSelectableItem(string caption, ICommand command = null, string inputGestureText = null)
            : this(caption, command)
        {
            InputGestureText = inputGestureText;
        }

        /// <summary>
        /// An entry that holds data (its ItemData) and may show the given element as its image.
        /// </summary>
        public MenuSelectableItem(object itemData, string name, ICommand command, FrameworkElement image = null)
            : this(name, command)
        {
            ItemData = itemData;
            _imageControl = image;
        }

        /// <summary>
        /// An entry that holds data and runs a second command while the pointer is over it, as
        /// the blend modes' preview does.
        /// </summary>
        public MenuSelectableItem(object itemData, string name, ICommand command, ICommand mouseEnterCommand)
            : this(itemData, name, command)
        {
            MouseEnterCommand = mouseEnterCommand;
        }

        /// <summary>
        /// A heading entry that runs nothing, shown with the given element as its image.
        /// </summary>
        public MenuSelectableItem(string name, FrameworkElement image)
            : this(null, name, null, image)
        {
        }

        public bool CanDelete { get; set; }
        public List<ICommonMenuItem> Children { get; set; }
        public ICommand Command { get; set; }
        public ICommand DeleteCommand { get; set; }
        public bool HasInputGestureText => !string.IsNullOrEmpty(InputGestureText);
        public bool HasSubItems => Children != null && Children.Any();
        public double ImageHeight { get; set; }
        public BitmapImage Image { get; set; }
        public FrameworkElement ImageControl => _imageControl ?? (Image == null ? null : new Image { Source = Image, Width = ImageWidth, Height = ImageHeight });
        public string InputGestureText { get; set; }
        public object ItemData { get; set; }
        public ICommand MouseEnterCommand { get; set; }
        public string Name { get; set; }
        public double ImageWidth { get; set; }
        public string GroupName { get; protected set; }

        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }

        /// <summary>
        /// Checks the entry when data is its ItemData, and unchecks it otherwise.
        /// </summary>
        public bool UpdateIsChecked(object data)
        {
            IsChecked = Equals(ItemData, data);
            return IsChecked;
        }

        public void Uncheck()
        {
            IsChecked = false;
        }

        /// <summary>
        /// Releases the nested entries with the entry.
        /// </summary>
        public virtual void Dispose()
        {
            Children?.ForEach(x => x.Dispose());
        }
    }
}
