/*
 * A view model for one tutorial hint marker over the image. It holds translated text, tracks
 * whether its step is done, and computes where the marker goes. The constructor subscribes to the
 * step's StepExecuted, so completion sets IsExecuted; ScenarioViewModel clears that flag when it
 * unhooks. CalculatePosition scales the stored pixel position to the current rendered size, gets
 * grid coordinates from the image state, and shows the marker only while it lies inside the image
 * and the step is unfinished. A click navigates through the step, then raises HintClicked.
 */
using System;
using System.Windows;
using Common.Core.Interfaces;
using Common.ImageProcessing.Primitives;
using Common.Localizer.Helpers;
using Common.MVVM;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Luminar5.EducationCenter.Models;
using Prism.Commands;

namespace Luminar5.EducationCenter.ViewModels
{
    public class HintViewModel : ObservableItem, IHintViewModel
    {
        #region Constructor

        public HintViewModel(Hint hint, IElementStep elementStep, IRenderManager renderManager, bool isShowMeEdits = false) 
        {
            _renderManager = renderManager;
            // A missing name or help text stays null instead of being translated.
            Name = hint.HintName?.Translate();
            HelpInfo = hint.HelpInfo?.Translate();
            _hintPositionInPixel = hint.HintPositionInPixel;
            // Subscribing here means the hint becomes executed as soon as its step fires, whether
            // or not the marker is visible.
            elementStep.StepExecuted += OnStepExecuted;            
            ElementStep = elementStep;
            IsShowMeEdits = isShowMeEdits;
        }

        #endregion

        #region IHintViewModel implementation

        public virtual void CalculatePosition()
        {
            var imageState = _renderManager.ImageStorage?.ImageState;
            Point hintPosition = GetCurrentHintPositionInPixel(_renderManager.ImageStorage);

            // An executed hint, a point outside the image, or a missing image state each hide the
            // marker.
            if (imageState != null && !IsExecuted && imageState.IsPixelPointInImage(hintPosition))
            {
                // Zero means unset. With UseCompactSize false and HintWidth 0 the width is 310;
                // with compact size on and CompactHintWidth 0 it is 110.
                double width = UseCompactSize 
                    ? CompactHintWidth != 0.0 ? CompactHintWidth : _defaultCompactHintWidth 
                    : HintWidth != 0.0 ? HintWidth : _defaultHintWidth;

                // Heights follow the same zero-means-default rule, with defaults of 80 and 60.
                double height = UseCompactSize
                    ? CompactHintHeight == 0.0 ? _defaultCompactHintHeight : CompactHintHeight
                    : HintHeight == 0.0 ? _defaulHintHeight : HintHeight;

                // The chosen width and height are passed along with the pixel point, and the
                // returned point becomes the marker's left and top.
                Point pos = imageState.GetGridPointFromPixel(hintPosition, width, height);
                PositionLeft = pos.X;
                PositionTop = pos.Y;
                
                IsVisible = true;
            }
            else
            IsVisible = false;
        }

        public void OnStepExecuted()
        {
            // Setting IsExecuted does not hide the marker by itself; the next CalculatePosition
            // call does that.
            IsExecuted = true;
        }

        /// <summary>
        /// This only records the flag; the size used changes on the next CalculatePosition call.
        /// </summary>
        public void SetUseCompactSize(bool isOverlapping)
        {
            UseCompactSize = isOverlapping;
        }

        public IElementStep ElementStep { get; private set; }

        public bool IsShowMeEdits { get; private set; }

        #endregion

        #region IHintViewModel Props

        public string Name
        {
            get => _hintName;
            private set => SetProperty(ref _hintName, value);
        }
        public string HelpInfo
        {
            get => _helpInfo;
            private set => SetProperty(ref _helpInfo, value);
        }
        public bool IsExecuted
        {
            get => _isHintExecute;
            set => SetProperty(ref _isHintExecute, value);
        }
        public bool IsVisible
        {
            get => _isHintVisible;
            protected set => SetProperty(ref _isHintVisible, value);
        }
        public double PositionLeft
        {
            get => _hintPositionLeft;
            protected set => SetProperty(ref _hintPositionLeft, value);
        }
        public double PositionTop
        {
            get => _hintPositionTop;
            protected set => SetProperty(ref _hintPositionTop, value);
        }
        public double HintWidth
        {
            get => _hintWidth;
            set => SetProperty(ref _hintWidth, value);
        }

        public double HintHeight
        {
            get => _hintHeight;
            set => SetProperty(ref _hintHeight, value);
        }

        public bool UseCompactSize
        {
            get => _useCompactSize;
            set => SetProperty(ref _useCompactSize, value);
        }

        public double CompactHintWidth
        {
            get => _compactHintWidth;
            set => SetProperty(ref _compactHintWidth, value);
        }

        public double CompactHintHeight
        {
            get => _compactHintHeight;
            set => SetProperty(ref _compactHintHeight, value);
        }

        #endregion

        #region IHintViewModel Methods

        /// <summary>
        /// Both commands are created on first access and reused after that.
        /// </summary>
        public DelegateCommand HintClickCommand => _hintClickCommand ??= new DelegateCommand(OnHintClickCommandExecute);
        public DelegateCommand HintSizeChangedCommand => _hintSizeChangedCommand ??= new DelegateCommand(HintSizeChangedCommandExecute);

        #endregion

        #region private methods

        /// <summary>
        /// Empty in the base class; ShowMeEditsHintViewModel overrides it to recompute the
        /// position.
        /// </summary>
        protected virtual void HintSizeChangedCommandExecute()
        {
        }

        private Point GetCurrentHintPositionInPixel(IImageStorage imageStorage)
        {
            if (imageStorage?.ImageInfo != null && imageStorage.ImageState?.ImageStateInfo != null)
            {
                IntSize baseImageSize = imageStorage.ImageInfo.ImageSize;
                IntSize renderedImageSize = imageStorage.ImageState.ImageStateInfo.ImagePixelSize;
                // Scaling happens only when the two sizes differ and the base size is not empty,
                // which keeps a zero base size from being used as a divisor.
                if (baseImageSize != renderedImageSize && !baseImageSize.IsEmpty)
                {
                    // For example, a hint at X 2000 on a base image 4000 pixels wide, rendered
                    // 1000 pixels wide, maps to X 500. Y scales the same way by height.
                    return new Point(_hintPositionInPixel.X / baseImageSize.Width * renderedImageSize.Width, _hintPositionInPixel.Y / baseImageSize.Height * renderedImageSize.Height);
                }
            }

            return _hintPositionInPixel;
        }

        private void OnHintClickCommandExecute()
        {
            // A null step skips navigation, but HintClicked is still raised.
            ElementStep?.NavigateTo();
            HintClicked?.Invoke();
        }

        #endregion 

        #region private members

        private readonly IRenderManager _renderManager;
        private string _hintName;
        private string _helpInfo;
        private bool _isHintExecute;
        private bool _isHintVisible;
        private double _hintPositionLeft;
        private double _hintPositionTop;
        private double _hintWidth;
        private double _hintHeight;
        private readonly Point _hintPositionInPixel;
        private DelegateCommand _hintClickCommand;
        private DelegateCommand _hintSizeChangedCommand;
        private bool _useCompactSize;
        private double _compactHintWidth;
        private double _compactHintHeight;
        public event Action HintClicked;
        private readonly double _defaultHintWidth = 310.0;
        private readonly double _defaulHintHeight = 80.0;
        private readonly double _defaultCompactHintWidth = 110.0;
        private readonly double _defaultCompactHintHeight = 60.0;

        #endregion
    }
}
