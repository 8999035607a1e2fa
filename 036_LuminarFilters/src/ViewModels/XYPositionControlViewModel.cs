using System;
using System.Windows;
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;

namespace Luminar.Filters.ViewModels
{
    /// <summary>
    /// A point moved over a plane (the clouds' place above the ground): its X and Y, each between
    /// its minimum and maximum. Preview events fire while the point moves, the changed event once
    /// it is let go.
    /// </summary>
    public class XYPositionControlViewModel : BaseFilterItem
    {
        private bool _isEnabled;
        private double _positionX;
        private double _positionY;
        private double _minimumX;
        private double _maximumX;
        private double _minimumY;
        private double _maximumY;
        private double _defaultPositionX;
        private double _defaultPositionY;
        private DelegateCommand _positionChangedCommand;
        private DelegateCommand<object> _positionPreviewChangedCommand;

        public event Action<Point> PositionChanged;
        public event Action<Point> PositionPreviewChanged;

        public override bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public double PositionX
        {
            get => _positionX;
            set => SetProperty(ref _positionX, value);
        }

        public double PositionY
        {
            get => _positionY;
            set => SetProperty(ref _positionY, value);
        }

        public double MinimumX
        {
            get => _minimumX;
            set => SetProperty(ref _minimumX, value);
        }

        public double MaximumX
        {
            get => _maximumX;
            set => SetProperty(ref _maximumX, value);
        }

        public double MinimumY
        {
            get => _minimumY;
            set => SetProperty(ref _minimumY, value);
        }

        public double MaximumY
        {
            get => _maximumY;
            set => SetProperty(ref _maximumY, value);
        }

        public double DefaultPositionX
        {
            get => _defaultPositionX;
            set => SetProperty(ref _defaultPositionX, value);
        }

        public double DefaultPositionY
        {
            get => _defaultPositionY;
            set => SetProperty(ref _defaultPositionY, value);
        }

        /// <summary>
        /// True while preview positions come in, false once the point is let go.
        /// </summary>
        public bool IsUpdatingFromControl { get; set; }

        /// <summary>
        /// The point is let go where PositionX and PositionY now are.
        /// </summary>
        public DelegateCommand PositionChangedCommand =>
            _positionChangedCommand ??= new DelegateCommand(PositionChangedExecute);

        /// <summary>
        /// The point moves to the given position (a Point).
        /// </summary>
        public DelegateCommand<object> PositionPreviewChangedCommand =>
            _positionPreviewChangedCommand ??= new DelegateCommand<object>(PositionPreviewChangedExecute);

        private void PositionChangedExecute()
        {
            IsUpdatingFromControl = false;
            PositionChanged?.Invoke(new Point(PositionX, PositionY));
        }

        private void PositionPreviewChangedExecute(object value)
        {
            if (value is Point position)
            {
                IsUpdatingFromControl = true;
                PositionPreviewChanged?.Invoke(position);
            }
        }
    }
}
