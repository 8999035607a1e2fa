/*
 * Holds the state of a depth-mask filter control and passes its slider actions on as plain events.
 * A DepthMaskModel built from the composer storage pushes each new mask image back through
 * OnDepthMaskChanged. That handler stores the image for binding and then raises
 * DepthMaskGenerated. Depth and distance each have a preview command and a final command. A
 * preview command sets IsUpdatingFromControl to true before raising its event, and a final command
 * sets it to false, so a handler can tell which kind of change triggered it by reading the flag
 * during the callback.
 */
using Common.Infrastructure.ImageProcessing;
using Luminar.Filters.ViewModels.Base;
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Luminar.Filters.Models;

namespace Luminar.Filters.ViewModels
{
    /// <summary>
    /// View model of a filter item which represents a DepthMask control
    /// </summary>
    public class DepthMaskViewModel : BaseFilterItem
    {
        #region Fields

        /// <summary>
        /// Created and owned by this view model in the constructor; it is the only source of
        /// DepthMaskImage values.
        /// </summary>
        private readonly DepthMaskModel _depthMaskModel;
        private BitmapSource _depthMaskImage;
        private double _depth;
        private double _distance;
        private Color _color;
        private double _amount;

        private Prism.Commands.DelegateCommand _depthValueChangedCommand;
        private Prism.Commands.DelegateCommand<object> _depthPreviewValueChangedCommand;

        private Prism.Commands.DelegateCommand _distanceValueChangedCommand;
        private Prism.Commands.DelegateCommand<object> _distancePreviewValueChangedCommand;
        private double _defaultCenter;

        #endregion

        #region Properties
        /// <summary>
        /// Depth Mask image
        /// </summary>
        public BitmapSource DepthMaskImage
        {
            get { return _depthMaskImage; }
            set { SetProperty(ref _depthMaskImage, value); }
        }

        /// <summary>
        /// Selected Depth
        /// </summary>
        public double Depth
        {
            get { return _depth; }
            set { SetProperty(ref _depth, value); }
        }

        public double DefaultCenter
        {
            get { return _defaultCenter; }
            set { SetProperty(ref _defaultCenter, value); }
        }

        /// <summary>
        /// Selected Distance
        /// </summary>
        public double Distance
        {
            get { return _distance; }
            set { SetProperty(ref _distance, value); }
        }

        /// <summary>
        /// Selected Color
        /// </summary>
        public Color Color
        {
            get { return _color; }
            set { SetProperty(ref _color, value); }
        }

        /// <summary>
        /// Selected Amount
        /// </summary>
        public double Amount
        {
            get { return _amount; }
            set { SetProperty(ref _amount, value); }
        }

        /// <summary>
        /// The final-value events carry no payload, while the preview events pass on the command
        /// parameter unchanged as an object.
        /// </summary>
        public event Action DepthValueChanged;
        public event Action<object> DepthPreviewValueChanged;

        public event Action DistanceValueChanged;
        public event Action<object> DistancePreviewValueChanged;

        /// <summary>
        /// Raised once a new depth mask is shown.
        /// </summary>
        public event Action DepthMaskGenerated;

        #endregion

        #region Commands

        /// <summary>
        /// Event when depth value is set
        /// </summary>
        public Prism.Commands.DelegateCommand DepthValueChangedCommand => _depthValueChangedCommand ??= new Prism.Commands.DelegateCommand(DepthValueChangedExecute);

        /// <summary>
        /// Event when depth value is preivewed
        /// </summary>
        public Prism.Commands.DelegateCommand<object> DepthPreviewValueChangedCommand => _depthPreviewValueChangedCommand ??= new Prism.Commands.DelegateCommand<object>(DepthPreviewValueChangedExecute);

        /// <summary>
        /// Event when distance value is set
        /// </summary>
        public Prism.Commands.DelegateCommand DistanceValueChangedCommand => _distanceValueChangedCommand ??= new Prism.Commands.DelegateCommand(DistanceValueChangedExecute);

        /// <summary>
        /// Event when distance value is preivewed
        /// </summary>
        public Prism.Commands.DelegateCommand<object> DistancePreviewValueChangedCommand => _distancePreviewValueChangedCommand ??= new Prism.Commands.DelegateCommand<object>(DistancePreviewValueChangedExecute);

        #endregion

        /// <summary>
        /// Starts false and is rewritten by every command execution before its event fires, so it
        /// always reflects the most recent interaction.
        /// </summary>
        public bool IsUpdatingFromControl { get; set; } = false;

        /// <summary>
        /// Builds a dedicated DepthMaskModel over composerStorage and subscribes to it, so every
        /// mask it produces flows into DepthMaskImage.
        /// </summary>
        public DepthMaskViewModel(FilterModel filterModel, IImageComposerStorage composerStorage)
        {
            _depthMaskModel = new DepthMaskModel(composerStorage);
            _depthMaskModel.DepthMaskChanged += OnDepthMaskChanged;
        }

        /// <summary>
        /// The image is assigned before DepthMaskGenerated is raised, so handlers of that event
        /// already see the new DepthMaskImage through the property.
        /// </summary>
        private void OnDepthMaskChanged(BitmapSource image)
        {
            DepthMaskImage = image;
            DepthMaskGenerated?.Invoke();
        }

        #region Command execution

        private void DepthValueChangedExecute()
        {
            IsUpdatingFromControl = false;
            DepthValueChanged?.Invoke();
        }

        /// <summary>
        /// The value is forwarded exactly as the control supplied it, with no conversion to double;
        /// the flag is set first so handlers observe true.
        /// </summary>
        private void DepthPreviewValueChangedExecute(object value)
        {
            IsUpdatingFromControl = true;
            DepthPreviewValueChanged?.Invoke(value);
        }

        /// <summary>
        /// Clears the flag before raising the event, which marks the interaction as finished rather
        /// than previewed.
        /// </summary>
        private void DistanceValueChangedExecute()
        {
            IsUpdatingFromControl = false;
            DistanceValueChanged?.Invoke();
        }

        private void DistancePreviewValueChangedExecute(object value)
        {
            IsUpdatingFromControl = true;
            DistancePreviewValueChanged?.Invoke(value);
        }

        #endregion
    }
}
