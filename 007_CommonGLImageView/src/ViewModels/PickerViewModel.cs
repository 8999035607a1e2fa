using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Common.Core.Models.Picker;
using Common.MVVM;
using Prism.Events;

namespace Common.GLImageView.ViewModels
{
    /// <summary>
    /// The colour picker popup: while updates run, it sits at the pointer moved by the given
    /// shifts and shows the colour under the pointer.
    /// </summary>
    public class PickerViewModel : ObservableItem, IPickerViewModel
    {
        private readonly PickerModel _pickerModel;
        private readonly double _horizontalShift;
        private readonly double _verticalShift;
        private bool _isUpdating;
        private bool _isPopupOpen;
        private double _horizontalOffset;
        private double _verticalOffset;
        private Color _color;

        public PickerViewModel(PickerModel pickerModel, IEventAggregator eventAggregator, double horizontalShift, double verticalShift)
        {
            _pickerModel = pickerModel;
            _horizontalShift = horizontalShift;
            _verticalShift = verticalShift;
        }

        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set => SetProperty(ref _isPopupOpen, value);
        }

        public double HorizontalOffset
        {
            get => _horizontalOffset;
            set => SetProperty(ref _horizontalOffset, value);
        }

        public double VerticalOffset
        {
            get => _verticalOffset;
            set => SetProperty(ref _verticalOffset, value);
        }

        public Color Color
        {
            get => _color;
            set => SetProperty(ref _color, value);
        }

        /// <summary>
        /// Each visit starts with the popup hidden and no updates.
        /// </summary>
        public void NavigateTo()
        {
            HidePopup();
            StopUpdate();
        }

        public void ShowPopup() => IsPopupOpen = true;

        public void HidePopup() => IsPopupOpen = false;

        public void StartUpdate() => _isUpdating = true;

        public void StopUpdate() => _isUpdating = false;

        /// <summary>
        /// The position is taken on the element the move came from (the image), where the popup is
        /// placed.
        /// </summary>
        public void UpdatePickerPosition(MouseEventArgs args)
        {
            if (!_isUpdating)
                return;

            Point position = args.GetPosition(args.Source as IInputElement);
            HorizontalOffset = position.X + _horizontalShift;
            VerticalOffset = position.Y + _verticalShift;

            var pixel = _pickerModel.GetColor(position);
            if (pixel.IsValid)
            {
                Color = Color.FromScRgb(1f, pixel.Color.R, pixel.Color.G, pixel.Color.B);
            }
        }
    }
}
