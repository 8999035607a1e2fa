using System.Windows;
using Common.Brush.Models;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Cursors.DynamicCursors;
using Common.ImageView.Models;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.MVVM;
using MiplWrapper;

namespace Common.Brush.ViewModels
{
    /// <summary>
    /// The mask brush mode over the image view: strokes on the image paint the current tool's mask
    /// with the settings panel's preset, under a round cursor of the preset's size whose hotspot
    /// follows the brush mode.
    /// </summary>
    public class BrushViewModel : ObservableItem, INavigateAwareExtended
    {
        private readonly BrushModel _model;
        private readonly PaintBrushSettingsViewModel _settingsViewModel;
        private readonly IImageViewModel _imageViewModel;
        private readonly DynamicRoundCursor _cursor = new DynamicRoundCursor();

        public BrushViewModel(IImageView imageView, BrushModel model, PaintBrushSettingsViewModel settingsViewModel)
        {
            ImageView = imageView.OrThrowIfNull(nameof(imageView));
            _imageViewModel = imageView.ViewModel;
            _model = model;
            _settingsViewModel = settingsViewModel;
        }

        public IImageView ImageView { get; }

        /// <summary>
        /// The composer, which other tools leave in their own brush mode, gets the mask brush's
        /// mode again, and the panel shows the preset of that mode (the default one the first
        /// time) before the image view takes the brush's strokes.
        /// </summary>
        public void OnNavigateTo()
        {
            _settingsViewModel.MaskVisibilityChanged += OnMaskVisibilityChanged;
            _model.BrushModeChanged += OnBrushModeChanged;
            _model.OnNavigateTo();
            _settingsViewModel.OnNavigateTo();
            _settingsViewModel.SetBrushMode(_model.SelectedBrushMode);
            if (_settingsViewModel.SelectedOption == null)
            {
                _settingsViewModel.UpdateSelectedOption(_model.SelectedBrushMode);
            }

            UpdateCursor();
            _imageViewModel.LoadControlSettings(CreateControlSettings());
        }

        public void OnNavigateFrom(NavigationToViewEnum destinationMode)
        {
            _model.OnNavigateFrom(destinationMode);
            _settingsViewModel.OnNavigateFrom();
            _imageViewModel.ResetControlSettings();
            _model.BrushModeChanged -= OnBrushModeChanged;
            _settingsViewModel.MaskVisibilityChanged -= OnMaskVisibilityChanged;
        }

        /// <summary>
        /// The image view sends the start point to Drawing as well, so a stroke paints it once.
        /// </summary>
        private IControlSettings CreateControlSettings()
        {
            return new ControlSettings(_cursor)
            {
                ControlType = NavigationToViewEnum.Brush,
                IsCanQuickCompare = true,
                IsCanSplitCompare = false,
                StartDraw = OnStartDraw,
                Drawing = point => _model.Stroke(point, GetPreset()),
                StopDraw = _model.FinishStroke
            };
        }

        private void OnStartDraw(Point point)
        {
            UpdateCursor();
            _model.StartStroke();
        }

        private BrushPresetModel GetPreset()
        {
            var option = _settingsViewModel.SelectedOption ?? _settingsViewModel.GetDefaultSelectedOption();
            return new BrushPresetModel { Size = (int)option.Size, Softness = (int)option.Softness, Opacity = (int)option.Opacity };
        }

        private void UpdateCursor()
        {
            _cursor.SetRadius(GetPreset().Size / 2);
            _cursor.SetHotspot(_model.GetCurrentCursorHotspot());
        }

        private void OnBrushModeChanged(BrushModeEnum brushMode, bool updateCursor)
        {
            if (updateCursor)
            {
                _cursor.SetHotspot(_model.GetCurrentCursorHotspot());
            }
        }

        private void OnMaskVisibilityChanged(bool isMaskVisible)
        {
            _imageViewModel.IsMaskVisible = isMaskVisible;
        }
    }
}
