/*
 * Backs the center-point tool. It holds the point as a bindable property and hands it to a
 * SunRaysModel when the change command runs. It also takes updates back from the model's events. A
 * command argument of true sends the point as a preview, false sends it as a committed update, and
 * null is ignored. OnNavigateTo subscribes to six model events, navigates the model and loads
 * image-view settings; OnNavigateFrom navigates the model away, resets those settings and detaches
 * the same six handlers. The two calls are therefore meant to come in pairs. Model events can also
 * reset IsControlInitialized, set the part-image zoom and set the image control size.
 */
using System;
using System.Windows;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.ApplicationEnvironment;
using Common.GLImageView.Views;
using Common.ImageView.Models;
using Common.Infrastructure.Enums;
using Common.MVVM;
using Common.SunRays.Models;
using Prism.Commands;
using Common.UserControls.Utils;
using Common.UserControls.Consts;
using System.Windows.Threading;
using Unity;
using Common.UserControls.Controls;
using Common.Core.EnumVars;

namespace Common.SunRays.ViewModels
{
    internal class SunRaysViewModel : ObservableItem, INavigateAware
    {
        #region Fields
        private SunRaysModel _model;
        private Dispatcher _uiDispatcher;

        /// <summary>
        /// The only point ever sent to the model; the command argument just chooses preview or
        /// commit.
        /// </summary>
        private Point _centerPoint;
        /// <summary>
        /// Set to true when a draw starts on the image view, and driven back to false by a layout
        /// change.
        /// </summary>
        private bool _isControlInitialized;
        private DelegateCommand<bool?> _changedCommand;
        #endregion

        #region Properties
        public Point CenterPoint
        {
            get
            {
                return _centerPoint;
            }
            set
            {
                // Equal points raise no notification, so a value echoed back unchanged from the
                // model or a binding does not notify again.
                if (_centerPoint == value)
                {
                    return;
                }
                _centerPoint = value;
                RaisePropertyChanged(() => CenterPoint);
            }
        }
        public bool IsControlInitialized
        {
            get
            {
                return _isControlInitialized;
            }
            set
            {
                if (_isControlInitialized == value)
                {
                    return;
                }
                _isControlInitialized = value;
                RaisePropertyChanged(() => IsControlInitialized);
            }
        }
        public DelegateCommand<bool?> ChangedCommand
        {
            get
            {
                // Created on first read, so every later read returns the same instance.
                if (_changedCommand == null)
                {
                    _changedCommand = new DelegateCommand<bool?>((param) =>
                    {
                        ChangedCommandExecute(param);
                    });
                }
                return _changedCommand;
            }
        }
        private IImageView _imageView;
        public IImageView ImageView
        {
            get { return _imageView; }
            set
            {
                if (_imageView != value)
                {
                    _imageView = value;
                    this.RaisePropertyChanged(() => this.ImageView);
                }
            }
        }
        private double _imageControlWidth;
        public double ImageControlWidth
        {
            get { return _imageControlWidth; }
            set
            {
                if (_imageControlWidth != value)
                {
                    _imageControlWidth = value;
                    this.RaisePropertyChanged(() => this.ImageControlWidth);
                }
            }
        }
        private double _imageControlHeight;

        public double ImageControlHeight
        {
            get { return _imageControlHeight; }
            set
            {
                if (_imageControlHeight != value)
                {
                    _imageControlHeight = value;
                    this.RaisePropertyChanged(() => this.ImageControlHeight);
                }
            }
        }

        /// <summary>
        /// Captured from the image view in the constructor; it receives the control settings and
        /// the part-image zoom.
        /// </summary>
        private IImageViewModel _imageViewModel;

        /// <summary>
        /// Always false; there is no setter and no notification.
        /// </summary>
        public bool IsMaskVisible { get => false; }


        #endregion

        #region Constructors
        public SunRaysViewModel(IRenderManager renderManager, IImageView imageView)
        {
            // A null image view throws before the model is created.
            ImageView = imageView ?? throw new ArgumentNullException(nameof(imageView));
            _imageViewModel = imageView.ViewModel;

            // The instrument storage comes from the IOContainer singleton, not from the
            // constructor arguments.
            _model = new SunRaysModel(renderManager, IOContainer.Instance.Resolve<ICurrentInstrumentStorage>());
            Init();
        }

        private void Init()
        {
            // Captures the dispatcher of the thread that runs the constructor.
            _uiDispatcher = Dispatcher.CurrentDispatcher;
        }
        #endregion

        #region Methods
        private void ChangedCommandExecute(bool? isPreview)
        {
            if (!isPreview.HasValue)
            {
                return;
            }
            if (isPreview.Value)
            {
                // Sends the stored _centerPoint, not the command argument.
                _model.PreviewUpdateCenterPoint(_centerPoint);
            }
            else
            {
                _model.UpdateCenterPoint(_centerPoint);
            }
        }

        private void OnSetCenterPointFromCore(Point center)
        {
            CenterPoint = center;
        }

        private void OnSetXFromCore(double coordinate)
        {
            // Replaces only X and keeps Y; the setter raises at most one notification.
            CenterPoint = new Point(coordinate, CenterPoint.Y);
        }

        private void OnSetYFromCore(double coordinate)
        {
            CenterPoint = new Point(CenterPoint.X, coordinate);
        }

        private void OnCurrentLayoutChanged()
        {
            ReinitControl();
        }

        private void ReinitControl()
        {
            // Starting from false this goes true then false, raising two notifications; starting
            // from true the second assignment is a no-op. Either way, listeners see a change and
            // the value ends false.
            IsControlInitialized = !IsControlInitialized;
            IsControlInitialized = false;
        }

        private void OnPartImageCurrentChanged(ImageVary imageVary)
        {
            // Forwards the model's current part image to the image view model; OnNavigateFrom
            // clears it to null.
            _imageViewModel.PartImageZoom = imageVary;
        }

        #region ImageView交互
        private void OnStartDraw(Point point)
        {
            IsControlInitialized = true;
        }

        private void OnDrawing(Point point)
        {
        }

        private void OnStopDraw()
        {
        }
        #endregion
        private IControlSettings CreateControlSettings(IImageDocument imageDocument)
        {
            // The document argument is not read; only the tool type, the compare flags, the drop
            // zoom mode and the three draw callbacks are set.
            return new ControlSettings()
            {
                ControlType = NavigationToViewEnum.SunRays,
                IsCanQuickCompare = false,
                IsCanCompare = false,
                StartZoomMode = ZoomModeEnum.Drop,
                StartDraw = OnStartDraw,
                StopDraw = OnStopDraw,
                Drawing = OnDrawing,
            };
        }

        private void OnImageSizeChanged(Size size)
        {
            // Height is assigned before width, and each change raises its own notification.
            ImageControlHeight = size.Height;
            ImageControlWidth = size.Width;
        }


        #endregion

        #region INavigateAware
        /// <summary>
        /// This version hands on no document: the model places the open tool's centre. Handlers
        /// are attached before NavigateTo so events the model raises while navigating are not missed.
        /// </summary>
        public void OnNavigateTo(IImageDocument document)
        {
            _model.CurrentLayoutChanged += OnCurrentLayoutChanged;
            _model.PartImageCurrentChanged += OnPartImageCurrentChanged;
            _model.SetCenterPointFromCore += OnSetCenterPointFromCore;
            _model.SetXFromCore += OnSetXFromCore;
            _model.SetYFromCore += OnSetYFromCore;
            _model.ImageSizeChanged += OnImageSizeChanged;

            _model.NavigateTo(document);
            // The settings are loaded only after the model has navigated.
            _imageViewModel.LoadControlSettings(CreateControlSettings(document));
        }

        public void OnNavigateFrom()
        {
            // The model navigates away while the handlers are still attached, so events it raises
            // during that step still reach this view model.
            _model.NavigateFrom();
            _imageViewModel.ResetControlSettings();
            // Each of the six handlers is detached. Otherwise, a later OnNavigateTo would
            // subscribe them a second time and every handler would then run twice.
            _model.CurrentLayoutChanged -= OnCurrentLayoutChanged;
            _model.PartImageCurrentChanged -= OnPartImageCurrentChanged;
            _model.SetCenterPointFromCore -= OnSetCenterPointFromCore;
            _model.SetXFromCore -= OnSetXFromCore;
            _model.SetYFromCore -= OnSetYFromCore;
            _model.ImageSizeChanged -= OnImageSizeChanged;
            // Clears the zoom that OnPartImageCurrentChanged forwarded.
            _imageViewModel.PartImageZoom = null;
        }
        #endregion
    }
}
