using System;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.Infrastructure.MenuItems;
using Common.MVVM.DataModels;
using Prism.Commands;

namespace Common.UI.DataModels
{
    /// <summary>
    /// A menu entry that runs its command when chosen (the menu entry of Common.MVVM under the name
    /// the tool panels use); it may carry data and a command run while the pointer is over it.
    /// </summary>
    public class SelectableMenuItem : MenuSelectableItem
    {
        /// <summary>
        /// An entry whose name, image and command are set afterwards.
        /// </summary>
        public SelectableMenuItem()
            : base(string.Empty, (ICommand)null)
        {
        }

        public SelectableMenuItem(string name, ICommand command)
            : base(name, command)
        {
        }

        /// <summary>
        /// The action is given the entry itself.
        /// </summary>
        public SelectableMenuItem(string name, Action<ICommonMenuItem> action)
            : this(null, name, action)
        {
        }

        public SelectableMenuItem(object itemData, string name, ICommand command = null, ICommand previewCommand = null)
            : base(itemData, name, command)
        {
            MouseEnterCommand = previewCommand;
        }

        /// <summary>
        /// An entry with a picture of the size given beside its caption.
        /// </summary>
        public SelectableMenuItem(object itemData, string name, ICommand command, BitmapImage image, double imageWidth, double imageHeight)
            : this(itemData, name, command)
        {
            Image = image;
            ImageWidth = imageWidth;
            ImageHeight = imageHeight;
        }

        /// <summary>
        /// The actions are given the entry itself.
        /// </summary>
        public SelectableMenuItem(object itemData, string name, Action<ICommonMenuItem> action, Action<ICommonMenuItem> mouseEnterAction = null)
            : base(itemData, name, null)
        {
            Command = new DelegateCommand(() => action?.Invoke(this));
            MouseEnterCommand = new DelegateCommand(() => mouseEnterAction?.Invoke(this));
        }

        /// <summary>
        /// The colour of the entry's caption (a warning entry such as Remove has its own).
        /// </summary>
        public Color? ForegroundColor { get; set; }

        /// <summary>
        /// The name by which UI tests find the entry.
        /// </summary>
        public string AutomationID { get; set; }

        /// <summary>
        /// The text shown after the name, dimmed (such as a quick export's quality).
        /// </summary>
        public string SecondaryText { get; set; }
    }
}
