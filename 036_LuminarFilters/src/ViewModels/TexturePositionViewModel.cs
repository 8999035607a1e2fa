/*
 * Links a two-axis texture position control to a horizontal and a vertical angle effect. Points
 * coming from the view through TexturePositionChanged are written into the effects, X to the
 * horizontal one and Y to the vertical one. SetCurrentPosition and Reset push the effects' values
 * back out through the SetTexturePosition event for the view to place. CurrentH and CurrentV are
 * copies of the effect values, taken at construction and in SetCurrentPosition.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Common.Core.Models.Picker;
using Common.Infrastructure.ImageProcessing.Layers;
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;
using Common.Core.Managers;

using Common.ImageProcessing;
using Common.Infrastructure.Controls;

using Common.Core.Application;
using Common.Core.DataExchangeModels;
using Luminar.Filters.Enums;

using Luminar.Filters.Models;

using Common.Settings;
using Common.Infrastructure.Enums;

using Luminar.Filters.Models.Filters;

using Luminar.Filters.Interfaces;

using Common.Brush.Managers;
using Common.Brush.ViewModels;
using System.Windows.Media.TextFormatting;
using Common.Infrastructure.ImageProcessing;
using Common.ImageProcessing.PipelineServices;
using Common.Brush.Interfaces;
using Common.Brush.Models;
using Luminar.Filters.ViewModels.BaseEffects;

namespace Luminar.Filters.ViewModels
{
    public class TexturePositionViewModel : BaseFilterItem, IResettableFilterItem, IFilterItem
    {
        #region variable
        private readonly EffectModel _textureAngleH;
        private readonly EffectModel _textureAngleV;

        /// <summary>
        /// Snapshots only; they don't follow later changes to the effects on their own.
        /// </summary>
        private double _currentH;
        private double _currentV;

        private DelegateCommand<Point?> _texturePositionChanged;
        #endregion

        #region Event
        public event Action<Point> PositionChanged;
        #endregion

        #region Commands

        public ICommand TexturePositionChanged => _texturePositionChanged ?? (_texturePositionChanged = new DelegateCommand<Point?>(OnTexturePositionChanged));

        #endregion

        public event Action<Point> SetTexturePosition;

        public double CurrentH
        {
            get => _currentH;
            set => SetProperty(ref _currentH, value);
        }

        public double CurrentV
        {
            get => _currentV;
            set => SetProperty(ref _currentV, value);
        }

        public TexturePositionViewModel(EffectModel textureAngleH, EffectModel textureAngleV)
        {
            _textureAngleH = textureAngleH;
            _textureAngleV = textureAngleV;

            CurrentH = textureAngleH.Value;
            CurrentV = textureAngleV.Value;
        }


        /// <summary>
        /// A null point is ignored. Each axis is written only when it differs from the effect's
        /// value by more than 0.1. With H at 10.0, an X of 10.05 is dropped and an X of 10.2 is
        /// applied.
        /// </summary>
        private void OnTexturePositionChanged(Point? position)
        {
            if (position != null)
            {

                if (Math.Abs(_textureAngleH.Value - position.Value.X) > 0.1)
                {
                    _textureAngleH.UpdateValue(position.Value.X, true, false);
                }

                if (Math.Abs(_textureAngleV.Value - position.Value.Y) > 0.1)
                {
                    _textureAngleV.UpdateValue(position.Value.Y, true, false);
                }
            }
        }


        private void SetPosition(Point point)
        {
            SetTexturePosition?.Invoke(point);
        }

        public void SetCurrentPosition()
        {
            CurrentH = _textureAngleH.Value;
            CurrentV = _textureAngleV.Value;
            SetPosition(new Point(_textureAngleH.Value, _textureAngleV.Value));
        }

        /// <summary>
        /// Resets both effects first, then reports their resulting values so the view shows the
        /// reset position.
        /// </summary>
        public void Reset()
        {
            _textureAngleH.Reset();
            _textureAngleV.Reset();

            SetPosition(new Point(_textureAngleH.Value, _textureAngleV.Value));
        }
    }
}
