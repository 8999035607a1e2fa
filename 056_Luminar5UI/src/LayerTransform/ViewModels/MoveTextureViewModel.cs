/*
 * Lets the user move the current layer by dragging its frame, and keeps every move undoable. The
 * view's frame drives the commands. Mouse down saves CurrentMatrix as the undo start point and
 * turns high resolution off. Once the frame has loaded, each frame change writes the new matrix
 * into the current layer. Mouse up turns high resolution back on and records an undo/redo pair of
 * SetTransform calls. OnNavigateTo subscribes to the space key, the layer's Reset and
 * TransformChanged events and the model's ImageStateInfoChanged, and OnNavigateFrom removes them.
 * Matrices go back to the view through SetMatrixAction, and image size, zoom offset and scale come
 * from the model.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Interfaces.ImageView;
using Common.Core.Models.History;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.ImageProcessing.Transformations;
using Common.Infrastructure.Logics.Loggers;
using Common.MVVM;
using Common.Transformation.Control.Events;
using Common.UI.Events.KeyDownEvents;
using Common.UI.Extensions;
using Prism.Commands;
using Luminar5.Core.Layers;
using Luminar5.UI.LayerTransform.Models;
using Prism.Events;
using GlobalEvents = Common.Infrastructure.Events;
using Common.ImageProcessing.Primitives;

namespace Luminar5.UI.LayerTransform.ViewModels
{
    internal class MoveTextureViewModel : ObservableItem, INavigateAware
    {
        private readonly IImageViewModel _imageViewModel;
        private readonly IImageOperationManager _historyService;
        private readonly IHistoryNavigator _historyNavigator;
        /// <summary>
        /// Gives the current and default transforms, the image sizes, the zoom position and the
        /// scale of the selected layer.
        /// </summary>
        private readonly MoveTextureModel _model;
        private double _imageWidth;
        private double _imageHeight;
        private ICommand _frameChangedCommand;
        private ICommand _mouseWheelCommand;
        private ICommand _mouseDownCommand;
        private ICommand _mouseUpCommand;
        private ICommand _frameMouseDoubleClickCommand;
        private readonly IImageComposerStorage _composerStorage;
        private double _scale;
        private bool _isSpacePressed;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Kept so OnNavigateFrom removes this exact subscription from the space key event.
        /// </summary>
        private SubscriptionToken _spaceKeyEventSubscription;

        public IImageView ImageView { get; }

        public bool IsSpacePressed
        {
            get => _isSpacePressed;
            private set => SetProperty(ref _isSpacePressed, value);
        }

        public double ImageWidth
        {
            get => _imageWidth;
            private set => SetProperty(ref _imageWidth, value);
        }

        public double ImageHeight
        {
            get => _imageHeight;
            private set => SetProperty(ref _imageHeight, value);
        }

        /// <summary>
        /// A double click on the frame goes back to the model's original auto scale.
        /// </summary>
        public ICommand FrameMouseDoubleClickCommand => _frameMouseDoubleClickCommand ??= new DelegateCommand(OnFrameMouseDoubleClick);
        
        public ICommand MouseWheelCommand => _mouseWheelCommand ??= new DelegateCommand<MouseWheelEventArgs>(OnMouseWheel);
        public ICommand MouseDownCommand => _mouseDownCommand ??= new DelegateCommand(OnMouseDown);
        public ICommand MouseUpCommand => _mouseUpCommand ??= new DelegateCommand(OnMouseUp);
        public ICommand FrameChangedCommand => _frameChangedCommand ??= new DelegateCommand<TransformChangedEventArgs>(OnFrameChanged);

        /// <summary>
        /// OffsetX and OffsetY hold the model's zoom position, refreshed in OnImageChanged.
        /// </summary>
        public double OffsetY
        {
            get => _offsetY;
            set => SetProperty(ref _offsetY, value);
        }

        public double OffsetX
        {
            get => _offsetX;
            set => SetProperty(ref _offsetX, value);
        }

        public double Scale
        {
            get => _scale;
            private set => SetProperty(ref _scale, value);
        }

        /// <summary>
        /// Does nothing for a null layer, when there is no composer, or when the layer is already
        /// current, so repeated clicks on one layer do not resubscribe.
        /// </summary>
        public void SetCurrentLayer(ILayerModel layer)
        {
            if (layer == null)
            {
                return;
            }
            var current = _composerStorage.CurrentImageComposer;
            if (current != null && current.CurrentLayer?.Id != layer.Id)
            {
                // Detaches from the old layer first, so its Reset and TransformChanged no longer
                // reach this view model.
                UnsubscribeFromLayerEvents();
                current?.SetCurrentLayer(layer);  
                // The layer events, the undo start point and the frame follow the newly selected
                // layer.
                SubscribeOnLayerEvents();
                // OnMouseDown copies CurrentMatrix as the undo start point, so without this
                // refresh the next undo would restore the previous layer's matrix onto this one.
                CurrentMatrix = _model.GetCurrentTransform();
                // Passing null makes OnTransformChanged read the model's current transform and
                // push it to the frame.
                OnTransformChanged(null);
                OnImageChanged();
            }
        }

        private double _offsetY;
        private double _offsetX;
        private System.Windows.Media.Matrix _currentMatrix;

        public MoveTextureViewModel(MoveTextureModel model, IImageView imageView, IImageComposerStorage composerStorage,
            IEventAggregator eventAggregator, IImageOperationManager historyService, IHistoryNavigator historyNavigator)
        {
            ImageView = imageView;
            _imageViewModel = imageView.ViewModel;
            _model = model;
            _composerStorage = composerStorage;
            _eventAggregator = eventAggregator;
            _historyService = historyService;
            _historyNavigator = historyNavigator;
        }

        public void OnNavigateTo()
        {
            // With no current layer nothing is subscribed and no settings are loaded.
            if (_composerStorage?.CurrentImageComposer?.CurrentLayer == null)
            {
                return;
            }

            CurrentMatrix = _model.GetCurrentTransform();
            // Space key changes arrive on the UI thread because they set a bound property.
            _spaceKeyEventSubscription = _eventAggregator.GetEvent<SpaceKeyEvent>().Subscribe(OnSpaceKeyEvent, ThreadOption.UIThread);
            _imageViewModel.LoadControlSettings(_model.GetControlSettings());
            SubscribeOnLayerEvents();
            OnImageChanged();
            _model.ImageStateInfoChanged += OnImageChanged;
            // Turns the zoom and quick compare toolbar items on while this tool is shown.
            _eventAggregator.GetEvent<GlobalEvents.TopToolbarEnabledEvents.ZoomEnabled>().Publish(true);
            _eventAggregator.GetEvent<GlobalEvents.TopToolbarEnabledEvents.QuickCompareEnabled>().Publish(true);
        }

        /// <summary>
        /// The document argument is not used, and both entry points do the same work.
        /// </summary>
        void INavigateAware.OnNavigateTo(IImageDocument document) => OnNavigateTo();

        public void OnNavigateFrom()
        {
            // Cleared first so any later frame change no longer writes to the layer.
            _isLoaded = false;
            _eventAggregator.GetEvent<SpaceKeyEvent>().Unsubscribe(_spaceKeyEventSubscription);
            _imageViewModel?.ResetControlSettings();
            UnsubscribeFromLayerEvents();
            UpdateDetection();
            _model.ImageStateInfoChanged -= OnImageChanged;
        }

        /// <summary>
        /// Returns null when there is no composer.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ILayerModel> GetLayers()
        {
            return _composerStorage?.CurrentImageComposer?.GetLayers();
        }

        public double GetScale()
        {
            return _model.GetScale();
        }

        public IntSize GetImageSize()
        {
            return _model.GetImageSize();
        }

        public System.Windows.Point GetImagePosition()
        {
            return _model.GetImagePosition();
        }

        /// <summary>
        /// Closes the edit of the layer that is current at the moment of leaving, and does nothing
        /// when there is none.
        /// </summary>
        private void UpdateDetection()
        {
            var composer = _composerStorage.CurrentImageComposer;
            var currentLayer = composer?.CurrentLayer;
            if (currentLayer != null)
            {
                composer.FinishCurrentEdit(currentLayer.Id);
            }
        }

        /// <summary>
        /// The layer is stored in _subscribedLayer, so unsubscribing detaches from this layer even
        /// after the composer's current layer has changed. Callers check for a current layer first,
        /// because both lines dereference it, and the layer must be a LayerModel for the cast.
        /// </summary>
        private void SubscribeOnLayerEvents()
        {
            _subscribedLayer = _composerStorage.CurrentImageComposer?.CurrentLayer;
            _subscribedLayer.Reset += SetDefaultTransform;
            ((LayerModel)_subscribedLayer).TransformChanged += OnTransformChanged;
        }

        private void UnsubscribeFromLayerEvents()
        {
            if (_subscribedLayer != null)
            {
                _subscribedLayer.Reset -= SetDefaultTransform;
                ((LayerModel)_subscribedLayer).TransformChanged -= OnTransformChanged;
            }
        }

        /// <summary>
        /// The matrices and the layer are copied into locals, so the history closures keep this
        /// drag's start and end and not values from later drags.
        /// </summary>
        private void OnMouseUp()
        {
            _composerStorage.CurrentImageComposer?.EnableHighResolution();
            var currentTransform = CurrentMatrix;
            var previousTransform = _previousTransform;
            var layer = _composerStorage.CurrentImageComposer?.CurrentLayer;
            Func<Task> currentAction = () => { SetTransform(currentTransform, layer.Id); return Task.CompletedTask; };
            Func<Task> prevAction = () => { SetTransform(previousTransform, layer.Id); return Task.CompletedTask; };
            // Recorded without running, because OnFrameChanged has already applied the current
            // matrix to the layer during the drag.
            _historyService.RecordActionWithoutExecute(currentAction, prevAction);
        }

        /// <summary>
        /// Selects the layer by id through the history navigator before applying, so undo or redo
        /// lands on the right layer even if another one is selected now. Raising TransformChanged
        /// sends the matrix back to the frame through OnTransformChanged, and the post-crop
        /// vignette is then updated for that layer.
        /// </summary>
        private void SetTransform(Matrix currentTransform, string layerId)
        {
            // MatrixData takes the values in the order M11, M12, M21, M22, OffsetX, OffsetY.
            var transform = new MatrixData(currentTransform.M11, currentTransform.M12, currentTransform.M21,
                currentTransform.M22, currentTransform.OffsetX, currentTransform.OffsetY);
            _historyNavigator.SelectLayer(layerId);
            var layer = _composerStorage.CurrentImageComposer?.CurrentLayer;
            if (layer != null)
            {
                layer.SetTransform(transform);
                ((LayerModel)layer).RaiseTransformChanged(currentTransform);
                _composerStorage?.CurrentImageComposer?.UpdatePostCropVignette(layer.Id);
            }
        }

        private void OnMouseDown()
        {
            // High resolution stays off from mouse down to mouse up while the layer is dragged.
            _composerStorage.CurrentImageComposer?.DisableHighResolution();
            _previousTransform = CurrentMatrix;
        }

        private void OnFrameChanged(TransformChangedEventArgs args)
        {
            // Ignored until OnFrameLoaded has given the frame the layer's matrix, and again after
            // OnNavigateFrom.
            if (!_isLoaded)
            {
                return;
            }
            var matrix = args.Matrix;
            CurrentMatrix = matrix;
            var transform = new MatrixData(matrix.M11, matrix.M12, matrix.M21,
                matrix.M22, matrix.OffsetX, matrix.OffsetY);
            _composerStorage.CurrentImageComposer?.CurrentLayer?.SetTransform(transform);
        }

        /// <summary>
        /// Copies the full image size, the zoom position and the scale from the model into bindable
        /// properties.
        /// </summary>
        private void OnImageChanged()
        {
            var fullSize = _model.GetFullImageSize();
            ImageHeight = fullSize.Height;
            ImageWidth = fullSize.Width;

            var offset = _model.GetZoomPosition();
            OffsetX = offset.X;
            OffsetY = offset.Y;
            Scale = _model.GetScale();
        }

        private void OnSpaceKeyEvent(bool isSpacePressed)
        {
            IsSpacePressed = isSpacePressed;
        }

        private void OnMouseWheel(MouseWheelEventArgs e)
        {
            // The event is marked handled and raised again as PreviewMouseWheel on the image view,
            // so the wheel zooms the image view and does not stop at the frame.
            e.Handled = true;
            var eventArg = CreateMouseWheelEvent(e);
            ImageView.RaiseEvent(eventArg);
        }

        private void OnFrameMouseDoubleClick()
        {
            SetAutoScaleForLayer();
        }

        private static MouseWheelEventArgs CreateMouseWheelEvent(MouseWheelEventArgs e)
        {
            return new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.PreviewMouseWheelEvent
            };
        }

        /// <summary>
        /// Command the view runs when the frame has loaded.
        /// </summary>
        public System.Windows.Input.ICommand FrameLoadedCommand => _frameLoaded ??= new DelegateCommand(OnFrameLoaded);
        private System.Windows.Input.ICommand _frameLoaded;
        private bool _isLoaded;

        /// <summary>
        /// _isLoaded is set only after the frame has the layer's matrix, so OnFrameChanged ignores
        /// what the frame raises before that.
        /// </summary>
        private void OnFrameLoaded()
        {
            if (_composerStorage?.CurrentImageComposer?.CurrentLayer == null)
            { 
                return;
            }
            SetMatrixAction?.Invoke(_model.GetCurrentTransform());
            _isLoaded = true;
        }

        /// <summary>
        /// Runs on the layer's Reset event and only sends the default transform to the frame.
        /// </summary>
        private void SetDefaultTransform()
        {
            if (_composerStorage?.CurrentImageComposer?.CurrentLayer == null)
            {
                return;
            }
            SetMatrixAction?.Invoke(_model.GetDefaultTransform());
        }

        private void SetAutoScaleForLayer()
        {
            _model.SetOriginalAutoScale();
            OnImageChanged();
        }

        /// <summary>
        /// Matrix saved at mouse down and used as the undo target at mouse up.
        /// </summary>
        private Matrix _previousTransform;
        private ILayerModel _subscribedLayer;

        /// <summary>
        /// Called with null, it falls back to the model's current transform.
        /// </summary>
        private void OnTransformChanged(Matrix? currentTransform)
        {
            if (_composerStorage?.CurrentImageComposer?.CurrentLayer == null)
            {
                return;
            }
            var matrix = currentTransform ?? _model.GetCurrentTransform();
            SetMatrixAction?.Invoke(matrix);
        }

        public System.Windows.Media.Matrix CurrentMatrix
        {
            get => _currentMatrix;
            private set => SetProperty(ref _currentMatrix, value);
        }

        /// <summary>
        /// Set by the view and readable only here; until it is set, the null-conditional calls send
        /// nothing.
        /// </summary>
        public System.Action<Matrix> SetMatrixAction
        {
            private get => _setMatrixAction;
            set => SetProperty(ref _setMatrixAction, value);
        }

        private Action<Matrix> _setMatrixAction;
    }
}
