using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Luminar.Layers.Views
{
    /// <summary>
    /// An entry of the layers panel's add menu: its name, the command it runs and its icon, with
    /// the icon's size and its pictures for the pointer over it and for the chosen entry.
    /// </summary>
    public class LuminarPopupMenuItem
    {
        public string Name { get; set; }

        public ICommand Command { get; set; }

        public double ImageWidth { get; set; }

        public double ImageHeight { get; set; }

        public BitmapImage Image { get; set; }

        public BitmapImage ImageOver { get; set; }

        public BitmapImage ImageSelected { get; set; }
    }
}
