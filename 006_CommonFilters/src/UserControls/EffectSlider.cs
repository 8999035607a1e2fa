/*
 * Slider that keeps its own pending value apart from the thumb's Value and passes changes out
 * through commands rather than straight bindings. Each Value change is clamped into _valueNext and
 * sent to PreviewValueChangedCommand. Mouse release, Enter or leaving an inner text box then sends
 * it to ChangeValueCommand as the committed value. Typed text goes through ParseUIValueToModel,
 * which routes it through SetValueModelCommand or ValueModel and reads ValueModel back as the
 * result. The display text goes the other way: _valueNext through SetValueUICommand or ValueUI,
 * then ValueUI is formatted into ValueStr. The mouse handlers rely on OnApplyTemplate having
 * already found the track and thumb parts.
 */
namespace Common.Filters.UserControls
{
    using System;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;

    using Common.MVVM.Helper;
    using Common.Native.Helpers;

    public class EffectSlider : Slider
    {
        /// <summary>
        /// OnPreviewTextInput tests each piece of typed text against this pattern. Any character
        /// other than a digit, '.' or '-' matches and the input is blocked, so "a" is rejected
        /// while "-1.5" is let through.
        /// </summary>
        private static readonly Regex _regex;
        /// <summary>
        /// Used only by OnPreviewTouchDown, whose IsDoubleTap result decides whether a touch resets
        /// the slider to Default.
        /// </summary>
        private readonly TapHelper _tapHelper = new TapHelper();
        /// <summary>
        /// The next two fields are looked up from the template in OnApplyTemplate and stay null if
        /// the template has no part with that name.
        /// </summary>
        private Track _track;
        private Border _selectionRange;
        /// <summary>
        /// Template part name used to find SliderThumb.
        /// </summary>
        private const string _sliderThumbName = "SliderThumb";

        /// <summary>
        /// Current value of the Slider
        /// </summary>
        private double _valueNext;

        /// <summary>
        /// Template part names: the track supplies the coordinates for mouse hit tests, and the
        /// selection-range border is watched for MouseEnter.
        /// </summary>
        private const string _partTrack = "PART_Track";
        private const string _partSelectionRange = "PART_SelectionRange";

        public const int UpdateDelayMilliseconds = 100;

        /// <summary>
        /// Called from OnApplyTemplate only after SliderThumb has been found, so a subscriber can
        /// use SliderThumb inside the callback.
        /// </summary>
        public Action ThumbInitialized;

        /// <summary>
        /// Display-side number. SetValueStr writes _valueNext here when SetValueUICommand is null,
        /// then formats whatever ValueUI holds into ValueStr.
        /// </summary>
        public static readonly DependencyProperty ValueUIProperty;
        /// <summary>
        /// When set, this command receives _valueNext in place of a direct ValueUI write and is
        /// expected to update ValueUI itself, because ValueStr is formatted from ValueUI right
        /// after it runs.
        /// </summary>
        public static readonly DependencyProperty SetValueUICommandProperty;
        /// <summary>
        /// Model-side number. ParseUIValueToModel writes parsed text here when SetValueModelCommand
        /// is null and always reads it back as the parse result.
        /// </summary>
        public static readonly DependencyProperty ValueModelProperty;
        /// <summary>
        /// When set, this command receives the parsed number, and ParseUIValueToModel then returns
        /// ValueModel. If the command does not update ValueModel, the previous ValueModel is what
        /// gets applied.
        /// </summary>
        public static readonly DependencyProperty SetValueModelCommandProperty;
        public static readonly DependencyProperty CaptionProperty;
        /// <summary>
        /// Set to true on each Value change that has a DataContext; nothing in this class sets it
        /// back to false.
        /// </summary>
        public static readonly DependencyProperty IsValueChangedProperty;
        public static readonly DependencyProperty ValueStrProperty;
        /// <summary>
        /// Composite format string with the value as argument {0}. The default "{0:0.}" shows no
        /// decimals, so 12.6 is shown as "13".
        /// </summary>
        public static readonly DependencyProperty ValueFormatStringProperty;
        /// <summary>
        /// Receives the clamped _valueNext on every Value change, so it runs repeatedly during a
        /// drag, while ChangeValueCommand runs only when a change is committed.
        /// </summary>
        public static readonly DependencyProperty PreviewValueChangedCommandProperty;
        /// <summary>
        /// Executed with Default on a mouse double-click or a touch double-tap.
        /// </summary>
        public static readonly DependencyProperty SetDefaultValueCommandProperty;
        /// <summary>
        /// Receives _valueNext on mouse release over the thumb or inside the track, and after text
        /// typed into the control parses on Enter or loss of focus.
        /// </summary>
        public static readonly DependencyProperty ChangeValueCommandProperty;
        public static readonly DependencyProperty DefaultProperty;
        public static readonly DependencyProperty MediumProperty;
        /// <summary>
        /// Anchor of the highlighted range; the selection always spans from StartSel to Value,
        /// whichever is lower.
        /// </summary>
        public static readonly DependencyProperty StartSelProperty;
        public static readonly DependencyProperty SelectionRangeBrushProperty;
        public static readonly DependencyProperty InactiveCoverBrushProperty;
        public static readonly DependencyProperty IsInputEnabledProperty;
        /// <summary>
        /// AltDownCommand and AltUpCommand each receive _valueNext when either Alt key is pressed
        /// or released while the slider has keyboard focus.
        /// </summary>
        public static readonly DependencyProperty AltDownCommandProperty;
        public static readonly DependencyProperty AltUpCommandProperty;

        /// <summary>
        /// Thumb used for hovering logic
        /// </summary>
        public Thumb SliderThumb { get; private set; }

        /// <summary>
        /// Gets or sets the ValueUI property on the Slider.
        /// </summary>
        public double ValueUI
        {
            get => (double)GetValue(ValueUIProperty);
            set => SetValue(ValueUIProperty, value);
        }

        /// <summary>
        /// Gets or sets the SetValueUICommand on the Slider.
        /// </summary>
        public ICommand SetValueUICommand
        {
            get => (ICommand)GetValue(SetValueUICommandProperty);
            set => SetValue(SetValueUICommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the ValueModel property on the Slider.
        /// </summary>
        public double ValueModel
        {
            get => (double)GetValue(ValueModelProperty);
            set => SetValue(ValueModelProperty, value);
        }

        /// <summary>
        /// Gets or sets the SetValueModelCommand on the Slider.
        /// </summary>
        public ICommand SetValueModelCommand
        {
            get => (ICommand)GetValue(SetValueModelCommandProperty);
            set => SetValue(SetValueModelCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the Caption property on the Slider.
        /// </summary>
        public string Caption
        {
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        /// <summary>
        /// Flag for changes in slider value
        /// </summary>
        public bool IsValueChanged
        {
            get => (bool)GetValue(IsValueChangedProperty);
            set => SetValue(IsValueChangedProperty, value);
        }

        /// <summary>
        /// Gets or sets the ValueStr property on the Slider.
        /// </summary>
        public string ValueStr
        {
            get => (string)GetValue(ValueStrProperty);
            set => SetValue(ValueStrProperty, value);
        }

        /// <summary>
        /// Gets or sets the ValueFormatString property on the Slider.
        /// </summary>
        public string ValueFormatString
        {
            get => (string)GetValue(ValueFormatStringProperty);
            set => SetValue(ValueFormatStringProperty, value);
        }

        /// <summary>
        /// Gets or sets the PreviewValueChangedCommand property on the Slider.
        /// </summary>
        public ICommand PreviewValueChangedCommand
        {
            get => (ICommand)GetValue(PreviewValueChangedCommandProperty);
            set => SetValue(PreviewValueChangedCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the SetDefaultValueCommand property on the Slider.
        /// </summary>
        public ICommand SetDefaultValueCommand
        {
            get => (ICommand)GetValue(SetDefaultValueCommandProperty);
            set => SetValue(SetDefaultValueCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the ChangeValueCommand property on the Slider.
        /// </summary>
        public ICommand ChangeValueCommand
        {
            get => (ICommand)GetValue(ChangeValueCommandProperty);
            set => SetValue(ChangeValueCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the Default property on the Slider.
        /// </summary>
        public double Default
        {
            get => (double)GetValue(DefaultProperty);
            set => SetValue(DefaultProperty, value);
        }

        /// <summary>
        /// Value between Minimum and Maximum
        /// Calculating automaticaly after change minimum and maximum
        /// </summary>
        public double Medium
        {
            get => (double)GetValue(MediumProperty);
            private set => SetValue(MediumProperty, value);
        }

        /// <summary>
        /// Raised whenever the Background property changes on this slider, with a fresh EventArgs.
        /// </summary>
        public event EventHandler BackgroundChanged;

        /// <summary>
        /// Gets or sets the StartSel property on the Slider.
        /// </summary>
        public double StartSel
        {
            get => (double)GetValue(StartSelProperty);
            set => SetValue(StartSelProperty, value);
        }

        /// <summary>
        /// Gets or sets the SelectionRangeBrush property on the Slider.
        /// </summary>
        public Brush SelectionRangeBrush
        {
            get => (Brush)GetValue(SelectionRangeBrushProperty);
            set => SetValue(SelectionRangeBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets the InactiveCoverBrush property on the Slider.
        /// </summary>
        public Brush InactiveCoverBrush
        {
            get => (Brush)GetValue(InactiveCoverBrushProperty);
            set => SetValue(InactiveCoverBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets the AltDownCommand property on the Slider.
        /// </summary>
        public ICommand AltDownCommand
        {
            get => (ICommand)GetValue(AltDownCommandProperty);
            set => SetValue(AltDownCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the AltUpCommand property on the Slider.
        /// </summary>
        public ICommand AltUpCommand
        {
            get => (ICommand)GetValue(AltUpCommandProperty);
            set => SetValue(AltUpCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets IsInputEnabled property on the Slider.
        /// </summary>
        public bool IsInputEnabled
        {
            get => (bool)GetValue(IsInputEnabledProperty);
            set => SetValue(IsInputEnabledProperty, value);
        }

        /// <summary>
        /// Whenever the pointer is over the thumb, base handling is skipped, so the thumb takes the
        /// press itself. Presses elsewhere are passed to the base Slider only if they fall within
        /// the track's horizontal extent.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (SliderThumb.IsMouseOver)
            {
                SliderThumb.CaptureMouse(); // Needed to update slider value on small modifications

                return;
            }

            // Only X is tested, against 0 and the track's ActualWidth, so a press above or below
            // the track but horizontally inside it still reaches the base handler.
            var mousePos = Mouse.GetPosition(_track);
            if (mousePos.X < 0 || mousePos.X > _track.ActualWidth)
            {
                return;
            }

            base.OnPreviewMouseLeftButtonDown(e);
        }

        /// <summary>
        /// The base handler is not called on any path here. A release over the thumb or within the
        /// track's width commits _valueNext through ChangeValueCommand; a release anywhere else
        /// commits nothing.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (SliderThumb.IsMouseOver)
            {
                ChangeValue();

                return;
            }

            var mousePos = Mouse.GetPosition(_track);
            if (mousePos.X < 0 || mousePos.X > _track.ActualWidth)
            {
                return;
            }

            ChangeValue();
        }

        /// <summary>
        /// StaticConstructor
        /// </summary>
        static EffectSlider()
        {
            _regex = new Regex("[^0-9.-]+"); //regex that matches disallowed text

            ValueUIProperty = DependencyProperty.Register("ValueUI", typeof(double), typeof(EffectSlider), new PropertyMetadata(0d));

            SetValueUICommandProperty = DependencyProperty.Register("SetValueUICommand", typeof(ICommand), typeof(EffectSlider), new UIPropertyMetadata(null));

            ValueModelProperty = DependencyProperty.Register("ValueModel", typeof(double), typeof(EffectSlider), new PropertyMetadata(0d));

            SetValueModelCommandProperty = DependencyProperty.Register("SetValueModelCommand", typeof(ICommand), typeof(EffectSlider), new UIPropertyMetadata(null));

            CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(EffectSlider), new PropertyMetadata());

            // The IsValueChanged callback only fires when the value actually changes, so in
            // practice it refreshes the text only on the first false-to-true switch.
            IsValueChangedProperty = DependencyProperty.Register("IsValueChanged", typeof(bool), typeof(EffectSlider), new PropertyMetadata(false, OnIsValueChanged));

            ValueStrProperty = DependencyProperty.Register("ValueStr", typeof(string), typeof(EffectSlider), new PropertyMetadata());

            ValueFormatStringProperty = DependencyProperty.Register("ValueFormatString", typeof(string), typeof(EffectSlider), new PropertyMetadata("{0:0.}"));

            PreviewValueChangedCommandProperty = DependencyProperty.Register("PreviewValueChangedCommand", typeof(ICommand), typeof(EffectSlider), new UIPropertyMetadata(null));

            SetDefaultValueCommandProperty = DependencyProperty.Register("SetDefaultValueCommand", typeof(ICommand), typeof(EffectSlider), new UIPropertyMetadata(null));

            ChangeValueCommandProperty = DependencyProperty.Register("ChangeValueCommand", typeof(ICommand), typeof(EffectSlider), new UIPropertyMetadata(null));

            DefaultProperty = DependencyProperty.Register("Default", typeof(double), typeof(EffectSlider), new PropertyMetadata());

            MediumProperty = DependencyProperty.Register("Medium", typeof(double), typeof(EffectSlider), new PropertyMetadata());

            // With no default given, StartSel is 0. With Value 30 the selection is 0 to 30, and
            // with Value -20 it is -20 to 0.
            StartSelProperty = DependencyProperty.Register("StartSel", typeof(double), typeof(EffectSlider), new PropertyMetadata(OnValueStartSelChanged));

            SelectionRangeBrushProperty = DependencyProperty.Register("SelectionRangeBrush", typeof(Brush), typeof(EffectSlider), new PropertyMetadata());

            InactiveCoverBrushProperty = DependencyProperty.Register("InactiveCoverBrush", typeof(Brush), typeof(EffectSlider), new PropertyMetadata());

            IsInputEnabledProperty = DependencyProperty.Register("IsInputEnabled", typeof(bool), typeof(EffectSlider), new PropertyMetadata(true));

            AltDownCommandProperty = DependencyProperty.Register("AltDownCommand", typeof(ICommand), typeof(EffectSlider), new UIPropertyMetadata(null));

            AltUpCommandProperty = DependencyProperty.Register("AltUpCommand", typeof(ICommand), typeof(EffectSlider), new UIPropertyMetadata(null));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(EffectSlider), new FrameworkPropertyMetadata(typeof(EffectSlider)));

            // The overrides below attach this class's callbacks to properties inherited from
            // Control and RangeBase, so background, range and value changes reach the handlers in
            // this file.
            BackgroundProperty.OverrideMetadata(typeof(EffectSlider), new FrameworkPropertyMetadata(OnBackgroundChanged));

            MinimumProperty.OverrideMetadata(typeof(EffectSlider), new FrameworkPropertyMetadata(OnMinMaxChanged));
            MaximumProperty.OverrideMetadata(typeof(EffectSlider), new FrameworkPropertyMetadata(OnMinMaxChanged));
            ValueProperty.OverrideMetadata(typeof(EffectSlider), new FrameworkPropertyMetadata(OnValuePropertyChanged));
        }

        /// <summary>
        /// Called on Value changes from the Control to Model
        /// </summary>
        private static void OnValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The cast is checked because this callback is attached to Slider's Value property.
            if (!(sender is EffectSlider slider))
            {
                return;
            }

            // Without a DataContext, the value is copied into _valueNext unclamped and shown, but
            // no command runs and IsValueChanged is left alone. This covers values applied before
            // the control has a DataContext.
            if (slider.DataContext == null)
            {
                slider.SetValueWithoutRaise((double)e.NewValue);
                OnValueStartSelChanged(sender, e);

                return;
            }

            // Clamps into _valueNext and sends the preview command; the value shown in the text
            // comes from _valueNext, not from e.NewValue.
            var newValue = (double)e.NewValue;
            slider.RequestValueChange(newValue);

            // SetCurrentValue keeps any binding on IsValueChanged in place.
            slider.SetCurrentValue(IsValueChangedProperty, true);
            // Called directly because the IsValueChanged callback does not fire again once the
            // flag is already true.
            slider.UpdateValueStr();

            OnValueStartSelChanged(sender, e);
        }

        private static void OnValueStartSelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var slider = (EffectSlider)sender;

            // Both ends are recomputed whenever either StartSel or Value changes. For example,
            // StartSel 50 with Value 20 gives SelectionStart 20 and SelectionEnd 50.
            slider.SelectionStart = Math.Min(slider.StartSel, slider.Value);
            slider.SelectionEnd = Math.Max(slider.StartSel, slider.Value);
        }

        private static void OnIsValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is EffectSlider slider))
            {
                return;
            }

            slider.UpdateValueStr();
        }

        private static void OnBackgroundChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var slider = (EffectSlider)sender;
            // Invoked only if there is at least one subscriber.
            slider.BackgroundChanged?.Invoke(slider, new EventArgs());
        }

        private static void OnMinMaxChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var slider = (EffectSlider)sender;
            // Midpoint of the current range, recomputed when either end changes; Minimum -100 and
            // Maximum 100 give Medium 0.
            slider.Medium = (slider.Minimum + slider.Maximum) / 2.0;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Made focusable so the key handlers receive input, with the focus rectangle turned
            // off.
            Focusable = true;
            FocusVisualStyle = null;

            Loaded += OnLoaded;
            KeyDown += OnKeyDown;
            KeyUp += OnKeyUp;
            PreviewTextInput += OnPreviewTextInput;
            LostFocus += OnLostFocus;

            TouchDown += OnTouchDown;
            PreviewTouchDown += OnPreviewTouchDown;
            PreviewTouchUp += OnPreviewTouchUp;

            // Fills ValueStr from _valueNext right away, which is 0 if Value has not changed yet,
            // so the text is present before Loaded fires.
            UpdateValueStr();

            _track = GetTemplateChild(_partTrack) as Track;
            // Preview event, so a double-click anywhere inside the slider, including any inner
            // text box, resets to Default.
            PreviewMouseDoubleClick += (o, e) => SetDefaultValue();

            // Entering either the selection-range border or the thumb with the left button held
            // starts a thumb drag through OnMouseEnter.
            _selectionRange = GetTemplateChild(_partSelectionRange) as Border;
            if (_selectionRange != null)
            {
                _selectionRange.MouseEnter += OnMouseEnter;
            }

            SliderThumb = GetTemplateChild(_sliderThumbName) as Thumb;
            if (SliderThumb != null)
            {
                ThumbInitialized?.Invoke();

                SliderThumb.MouseEnter += OnMouseEnter;
            }
        }

        private void OnPreviewTouchUp(object sender, TouchEventArgs e)
        {
            // Releases the capture taken in OnPreviewTouchDown. Marking the event handled stops
            // further handling of the touch-up.
            ReleaseTouchCapture(e.TouchDevice);
            e.Handled = true;
        }

        private void OnPreviewTouchDown(object sender, TouchEventArgs e)
        {
            // Captures the touch to the slider so the matching touch-up comes here even if the
            // finger moves off it.
            e.TouchDevice.Capture(this);
            if (_tapHelper.IsDoubleTap(e))
            {
                SetDefaultValue();
            }

            e.Handled = true;
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // A blocked piece of text never reaches the text box. Strings such as "1.2.3" or "--"
            // pass this filter but later fail double.TryParse and are not committed.
            e.Handled = _regex.IsMatch(e.Text);
        }

        private void OnTouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Only a focus loss that comes from an inner TextBox commits; it uses the text box's
            // own text, not ValueStr.
            if (e.OriginalSource is TextBox textBox && ParseUIValueToModel(textBox.Text, out var newValue))
            {
                RequestValueChange(newValue);
                ChangeValue();
            }

            // Runs on every focus loss, so text that did not parse is replaced by the formatted
            // _valueNext.
            SetValueStr(_valueNext);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateValueStr();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Alt key down
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
            {
                AltDownCommand?.Execute(_valueNext);

                return;
            }

            // Every key except Return is marked handled. If it came from an inner TextBox, the
            // key's character is obtained through NativeHelper and raised again on that box as a
            // TextInput event.
            if (e.Key != Key.Return)
            {
                e.Handled = true;

                if (e.OriginalSource is TextBox textBox)
                {
                    var keyChar = NativeHelper.Instance.GetCharFromKey(e.Key);
                    textBox.RaiseEvent(new TextCompositionEventArgs(InputManager.Current.PrimaryKeyboardDevice, new TextComposition(InputManager.Current, textBox, keyChar.ToString()))
                    {
                        RoutedEvent = TextCompositionManager.TextInputEvent,
                    });
                }

                return;
            }

            // Enter key down
            if (ParseUIValueToModel(ValueStr, out var newValue))
            {
                RequestValueChange(newValue);
                ChangeValue();
            }

            // Moves keyboard focus onto the slider itself.
            Focus();
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
            {
                AltUpCommand?.Execute(_valueNext);
            }
        }

        private bool ParseUIValueToModel(string valueStr, out double newValue)
        {
            // TryParse uses the current culture. On failure newValue is 0 and false is returned,
            // and every caller then skips the commit.
            var isParsed = double.TryParse(valueStr, out newValue);

            if (isParsed)
            {
                if (SetValueModelCommand != null)
                {
                    SetValueModelCommand.Execute(newValue);
                }
                else
                {
                    SetCurrentValue(ValueModelProperty, newValue);
                }

                // The result is always read back from ValueModel, so the command or binding
                // decides the final number; text "50" yields whatever ValueModel holds after the
                // write.
                newValue = ValueModel;
            }

            return isParsed;
        }

        private void ChangeValue()
        {
            ChangeValueCommand?.Execute(_valueNext);
        }

        private void SetDefaultValue()
        {
            SetDefaultValueCommand?.Execute(Default);
        }

        private double GetNewValue(MouseEventArgs e)
        {
            if (_track == null)
            {
                return 0;
            }
            var mousePosition = e.GetPosition(_track);

            return _track.ValueFromPoint(mousePosition);
        }

        /// <summary>
        /// Thumb handles MouseLeftButtonDown by starting a drag. Raising that event on the track's
        /// thumb while the left button is already held lets a press that began elsewhere turn into
        /// a drag as soon as the pointer reaches the selection range or the thumb.
        /// </summary>
        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (_track == null)
            {
                return;
            }

            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            _track.Thumb.RaiseEvent(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left)
            {
                RoutedEvent = MouseLeftButtonDownEvent,
                Source = e.Source,
            });
        }

        /// <summary>
        /// Used by the static callbacks, OnApplyTemplate and OnLoaded to refresh the text from the
        /// pending value.
        /// </summary>
        private void UpdateValueStr()
        {
            SetValueStr(_valueNext);
        }

        /// <summary>
        /// Updates the pending value and text with no clamping and without running
        /// PreviewValueChangedCommand.
        /// </summary>
        private void SetValueWithoutRaise(double newValue)
        {
            _valueNext = newValue;
            UpdateValueStr();
        }

        private void SetValueStr(double newValue)
        {
            if (SetValueUICommand != null)
            {
                SetValueUICommand.Execute(newValue);
            }
            else
            {
                SetCurrentValue(ValueUIProperty, newValue);
            }

            // ValueStr is formatted from ValueUI, not from newValue, so with no command and
            // _valueNext 42.4 the text becomes "42" under the default format.
            ValueStr = FormatValue(ValueUI);
        }

        private string FormatValue(double value)
        {
            // Formats with the current culture; a format string that has no {0} ignores the value.
            return string.Format(ValueFormatString, value);
        }

        private void RequestValueChange(double valueNext)
        {
            // Keeps the pending value inside the range: with Minimum 0 and Maximum 100, 130
            // becomes 100 and -5 becomes 0.
            _valueNext = Math.Min(Maximum, Math.Max(Minimum, valueNext));
            OnUpdateValue();
        }

        /// <summary>
        /// Raise values change
        /// </summary>
        private void OnUpdateValue(bool force = false)
        {
            // The preview command gets the already clamped value, never the raw input.
            PreviewValueChangedCommand?.Execute(_valueNext);
        }
    }
}
