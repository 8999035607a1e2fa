using System.Windows;
using Common.MVVM;

namespace Luminar5.UI.ViewModels.Modes
{
    /// <summary>
    /// One light of the studio light tool drawn as a spot over the image: the light it stands for,
    /// its number, where it sits (in the spots area's own coordinates) and whether it is chosen or
    /// being dragged.
    /// </summary>
    public class StudioLightSpotViewModel : ObservableItem
    {
        private Point _position;
        private bool _isDragging;
        private bool _isSelected;

        public StudioLightSpotViewModel(object light, int index)
        {
            Light = light;
            Index = index;
        }

        public object Light { get; }

        public int Index { get; }

        public Point Position
        {
            get => _position;
            set => SetProperty(ref _position, value);
        }

        public bool IsDragging
        {
            get => _isDragging;
            set => SetProperty(ref _isDragging, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
