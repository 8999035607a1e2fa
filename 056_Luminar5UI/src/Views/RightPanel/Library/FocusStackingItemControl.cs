/*
 * A WPF user control for one item in a horizontal strip, moved by animating the X of the
 * TranslateTransform named Translate in steps of the host's ItemWidth. Every position change
 * passes through TryExit, which records the target, puts the control in its enter visual state,
 * and switches to the exit state with a hidden flag set when the target falls outside a window of
 * three item widths. A host drives it through the internal methods and listens to Removing. A
 * small converter formats doubles with an explicit plus sign.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Luminar.DAM.Core.Extensions.Interfaces;

namespace Luminar5.UI.Views.RightPanel.Library
{
    public partial class FocusStackingItemControl : UserControl
    {
        private DoubleAnimation _shiftPumpyAnimation;
        private DoubleAnimation _shiftAnimation;
        /// <summary>
        /// Last destination handed to TryExit; null until the first move, so the relative shifts
        /// fall back to the current Translate.X.
        /// </summary>
        private double? _targetX;

        public IFocusStackingItem Model { get; }
        public bool IsLeftHidden { get; private set; }
        public bool IsRightHidden { get; private set; }

        public event Action<FocusStackingItemControl> Removing;

        public FocusStackingItemControl(IFocusStackingItem model)
        {
            Model = model;
            DataContext = model;

            // Both flags start true and are cleared only by GoToEnter or GoToEnterPumpy.
            IsLeftHidden = true;
            IsRightHidden = true;

            InitializeComponent();

            InitAnimations();
        }

        private void InitAnimations()
        {
            // Its Duration is set on each use; the 0.5 amplitude overshoots more than the 0.2 used
            // by _shiftAnimation.
            _shiftPumpyAnimation = new DoubleAnimation
            {
                EasingFunction = new BackEase()
                {
                    Amplitude = 0.5,
                    EasingMode = EasingMode.EaseOut,
                }
            };

            _shiftAnimation = new DoubleAnimation
            {
                Duration = FocusStackingHostControl.DefaultDuration.TimeSpan,
                EasingFunction = new BackEase
                {
                    Amplitude = 0.2,
                    EasingMode = EasingMode.EaseOut,
                }
            };
        }

        internal void SetPosition(double offset)
        {
            // Passing null removes any running or held animation on X; without it the animated
            // value would keep overriding the assigned local value.
            Translate.BeginAnimation(TranslateTransform.XProperty, null);
            Translate.X = offset;

            TryExit(offset);
        }

        internal void ShiftLeftPumpy()
        {
            // Relative to the last target X, so a rapid second shift stays on the item grid even
            // while the previous animation is still running.
            var moveTo = (_targetX ?? Translate.X) - FocusStackingHostControl.ItemWidth;

            _shiftPumpyAnimation.To = moveTo;
            _shiftPumpyAnimation.Duration = FocusStackingHostControl.DefaultDuration.TimeSpan;

            Translate.BeginAnimation(TranslateTransform.XProperty, _shiftPumpyAnimation);

            TryExit(moveTo);
        }

        internal void ShiftLeft()
        {
            var moveTo = (_targetX ?? Translate.X) - FocusStackingHostControl.ItemWidth;

            _shiftAnimation.To = moveTo;
            _shiftAnimation.Duration = FocusStackingHostControl.DefaultDuration.TimeSpan;

            Translate.BeginAnimation(TranslateTransform.XProperty, _shiftAnimation);

            TryExit(moveTo);
        }

        internal void ShiftLeft(int firstItemIndex, int currentItemIndex)
        {
            // Absolute rather than relative: with first index 2, current index 5 and ItemWidth 100
            // the target is 300, past the right threshold of 250, so the item exits right.
            // _targetX is ignored here.
            var moveTo = (currentItemIndex - firstItemIndex) * FocusStackingHostControl.ItemWidth;

            _shiftAnimation.To = moveTo;
            _shiftAnimation.Duration = FocusStackingHostControl.DefaultDuration.TimeSpan;

            Translate.BeginAnimation(TranslateTransform.XProperty, _shiftAnimation);

            TryExit(moveTo);
        }

        internal void ShiftRightPumpy()
        {
            var moveTo = (_targetX ?? Translate.X) + FocusStackingHostControl.ItemWidth;

            _shiftPumpyAnimation.To = moveTo;
            _shiftPumpyAnimation.Duration = FocusStackingHostControl.DefaultDuration.TimeSpan;

            Translate.BeginAnimation(TranslateTransform.XProperty, _shiftPumpyAnimation);

            TryExit(moveTo);
        }

        internal void ShiftRight()
        {
            var moveTo = (_targetX ?? Translate.X) + FocusStackingHostControl.ItemWidth;

            _shiftAnimation.To = moveTo;
            _shiftAnimation.Duration = FocusStackingHostControl.DefaultDuration.TimeSpan;

            Translate.BeginAnimation(TranslateTransform.XProperty, _shiftAnimation);

            TryExit(moveTo);
        }

        internal void GoToEnterPumpy()
        {
            IsLeftHidden = false;
            IsRightHidden = false;

            VisualStateManager.GoToElementState(this, nameof(EnterPumpyState), false);
        }

        private void GoToEnter()
        {
            IsLeftHidden = false;
            IsRightHidden = false;
            
            VisualStateManager.GoToElementState(this, nameof(EnterState), false);
        }

        internal void GoToExit()
        {
            VisualStateManager.GoToElementState(this, nameof(ExitState), false);
        }

        private void TryExit(double translateTo)
        {
            // Stored before the checks so the next relative shift builds on this target, not on
            // the mid-animation X.
            _targetX = translateTo;
            // Entering first clears both hidden flags, so an item moved back into range becomes
            // visible again; the branches below then re-hide it if needed.
            GoToEnter();

            // With ItemWidth 100, targets below -50 exit left and above 250 exit right, leaving
            // the slots at 0, 100 and 200 visible.
            if (translateTo < -FocusStackingHostControl.ItemWidth / 2.0)
            {
                IsLeftHidden = true; 
                GoToExit();
            }
            else if (translateTo > FocusStackingHostControl.ItemWidth * 3.0 - FocusStackingHostControl.ItemWidth * 0.5)
            {
                IsRightHidden = true;
                GoToExit();
            }
        }

        private void OnRemoveClick(object sender, RoutedEventArgs e)
        {
            // Passes itself so the handler knows which item to remove; nothing happens when no
            // handler is attached.
            Removing?.Invoke(this);
        }
    }

    class ToSignedStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast throws unless the value is a boxed double. F1 keeps one decimal: 1.5 gives
            // "+1.5", -1.5 gives "-1.5", and 0 gives "0.0" with no sign.
            var d = (double)value;
            return d > 0 ? $"+{d:F1}" : $"{d:F1}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion is one-way; DoNothing leaves the bound source unchanged.
            return Binding.DoNothing;
        }
    }
}
