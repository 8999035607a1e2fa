/*
 * One entry of the presets combobox: Caption is translated from OriginalName on each read, so
 * renaming changes the caption, though neither setter raises notifications.
 */
using Common.MVVM;
using Common.Localizer.Helpers;
using System.Windows.Media;

namespace Luminar.Filters.ViewModels
{
    public class PresetFromParamsViewModel : ObservableItem
    {
        public string Caption => OriginalName.Translate();

        public string OriginalName { get; set; }

        public Brush Background { get; set; }

        public PresetFromParamsViewModel(string originalName, Brush background)
        {
            OriginalName = originalName;
            Background = background;
        }
    }
}
