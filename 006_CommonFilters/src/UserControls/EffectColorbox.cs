/*
 * Border that turns three numeric colour components into a Color. Hue, Saturation and Lightness
 * share one change callback, which reads all three current values, converts them with
 * ColorsHelper.ConvertHSLtoRGB and stores the result in DisplayColor. Because every change
 * recomputes from all three, the components can be set in any order, and the template or bindings
 * only need to read DisplayColor.
 */
namespace Common.Filters.UserControls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using Common.Filters.Helpers;

    public class EffectColorbox : Border
    {
        static EffectColorbox()
        {
            HueProperty = DependencyProperty.Register("Hue", typeof(double), typeof(EffectColorbox),
                new PropertyMetadata(0d, OnColorComponentPropertyChanged));

            SaturationProperty = DependencyProperty.Register("Saturation", typeof(double), typeof(EffectColorbox),
                new PropertyMetadata(0d, OnColorComponentPropertyChanged));

            LightnessProperty = DependencyProperty.Register("Lightness", typeof(double), typeof(EffectColorbox),
                new PropertyMetadata(0d, OnColorComponentPropertyChanged));

            // DisplayColor starts as Black and changes only when a component's value actually
            // changes, so while all three stay at their 0 defaults no conversion runs and it stays
            // Black.
            DisplayColorProperty = DependencyProperty.Register("DisplayColor", typeof(Color), typeof(EffectColorbox),
                new PropertyMetadata(Colors.Black));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(EffectColorbox), new FrameworkPropertyMetadata(typeof(EffectColorbox)));
        }

        public static readonly DependencyProperty HueProperty;
        public static readonly DependencyProperty SaturationProperty;
        public static readonly DependencyProperty LightnessProperty;
        public static readonly DependencyProperty DisplayColorProperty;

        public double Hue
        {
            get => (double)GetValue(HueProperty);
            set => SetValue(HueProperty, value);
        }

        public double Saturation
        {
            get => (double)GetValue(SaturationProperty);
            set => SetValue(SaturationProperty, value);
        }

        public double Lightness
        {
            get => (double)GetValue(LightnessProperty);
            set => SetValue(LightnessProperty, value);
        }

        public Color DisplayColor
        {
            get => (Color)GetValue(DisplayColorProperty);
            set => SetValue(DisplayColorProperty, value);
        }

        private static void OnColorComponentPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(sender is EffectColorbox component))
            {
                return;
            }

            // All three are read from the control, not from args, because args only carries the
            // one component that changed.
            var hueValue = component.Hue;
            var satValue = component.Saturation;
            var lgtValue = component.Lightness;

            var displayColorValue = ColorsHelper.ConvertHSLtoRGB(hueValue, satValue, lgtValue);
            // SetCurrentValue replaces the effective value while keeping any binding or style
            // setter on DisplayColor in place, whereas SetValue would overwrite a one-way binding.
            component.SetCurrentValue(DisplayColorProperty, displayColorValue);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
