/*
 * Event data pairing a preset model with a WPF ImageSource preview, stored as passed and read-only
 * afterwards.
 */
using Common.PresetsList.Models;
using System.Windows.Media;

namespace Common.PresetsList.PresetListEventArgs
{
    public class PreviewEventArgs : PresetEventArgs
    {
        public ImageSource Preview { get; private set; }

        public PreviewEventArgs(PresetItemModel model, ImageSource image) : base(model)
        {
            Preview = image;
        }
    }
}
