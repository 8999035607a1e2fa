/*
 * Code-behind for a timeline strip built around a WPF Slider: it exposes duration, playhead
 * position, trim bounds, playing state and zoom/reset commands as dependency properties, and takes
 * over the slider's mouse handling. A press captures the mouse, pauses playback and picks a
 * capture mode from what was hit (the track or one of the two selection thumbs). Moves map the
 * pointer to a value through the template's PART_Track, and release commits it and restores
 * playback. The capture mode, saved playing state and grab offset are fields shared by these
 * handlers, so they rely on down, move, up arriving in that order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MahApps.Metro.Controls;

namespace Luminar5.UI.Views.RightPanel.Library;

	/// <summary>
	/// Interaction logic for PanoramaVideoStrip.xaml
	/// </summary>
	public partial class PanoramaVideoStrip : UserControl
	{
		public PanoramaVideoStrip()
		{
			InitializeComponent();
		}

		public static readonly DependencyProperty DurationProperty =
			DependencyProperty.Register(nameof(Duration), typeof(TimeSpan), typeof(PanoramaVideoStrip));
		public static readonly DependencyProperty PositionProperty =
			DependencyProperty.Register(nameof(Position), typeof(TimeSpan), typeof(PanoramaVideoStrip));
		public static readonly DependencyProperty TrimStartProperty =
			DependencyProperty.Register(nameof(TrimStart), typeof(TimeSpan), typeof(PanoramaVideoStrip));
		public static readonly DependencyProperty TrimEndProperty =
			DependencyProperty.Register(nameof(TrimEnd), typeof(TimeSpan), typeof(PanoramaVideoStrip));
		public static readonly DependencyProperty IsPlayingProperty =
			DependencyProperty.Register(nameof(IsPlaying), typeof(bool), typeof(PanoramaVideoStrip));
		public static readonly DependencyProperty IsTrimVisibleProperty =
			DependencyProperty.Register(nameof(IsTrimVisible), typeof(bool), typeof(PanoramaVideoStrip));
		public static readonly DependencyProperty ZoomInCommandProperty =
			DependencyProperty.Register(nameof(ZoomInCommand), typeof(ICommand), typeof(PanoramaVideoStrip));
		public static readonly DependencyProperty ZoomOutCommandProperty =
			DependencyProperty.Register(nameof(ZoomOutCommand), typeof(ICommand), typeof(PanoramaVideoStrip));
		public static readonly DependencyProperty ResetSelectionCommandProperty =
			DependencyProperty.Register(nameof(ResetSelectionCommand), typeof(ICommand), typeof(PanoramaVideoStrip));
		/// <summary>
		/// IsDragging is registered read-only, so only this control can set it through the private
		/// key; other code reads or binds it through IsDraggingProperty.
		/// </summary>
		private static readonly DependencyPropertyKey IsDraggingPropertyKey =
			DependencyProperty.RegisterReadOnly(nameof(IsDragging), typeof(bool), typeof(PanoramaVideoStrip), new PropertyMetadata());
		public static readonly DependencyProperty IsDraggingProperty =
			IsDraggingPropertyKey.DependencyProperty;
		/// <summary>
		/// True only while a selection thumb is dragged: set on a press over either thumb and
		/// cleared on release.
		/// </summary>
		public static readonly DependencyProperty IsDraggingTrimProperty =
			DependencyProperty.Register(nameof(IsDraggingTrim), typeof(bool), typeof(PanoramaVideoStrip));

		public TimeSpan Duration
		{
			get => (TimeSpan)GetValue(DurationProperty);
			set => SetValue(DurationProperty, value);
		}

		public TimeSpan Position
		{
			get => (TimeSpan)GetValue(PositionProperty);
			set => SetValue(PositionProperty, value);
		}

		public TimeSpan TrimStart
		{
			get => (TimeSpan)GetValue(TrimStartProperty);
			set => SetValue(TrimStartProperty, value);
		}

		public TimeSpan TrimEnd
		{
			get => (TimeSpan)GetValue(TrimEndProperty);
			set => SetValue(TrimEndProperty, value);
		}

		public bool IsPlaying
		{
			get => (bool)GetValue(IsPlayingProperty);
			set => SetValue(IsPlayingProperty, value);
		}

		public bool IsTrimVisible
		{
			get => (bool)GetValue(IsTrimVisibleProperty);
			set => SetValue(IsTrimVisibleProperty, value);
		}

		public ICommand ZoomInCommand
		{
			get => (ICommand)GetValue(ZoomInCommandProperty);
			set => SetValue(ZoomInCommandProperty, value);
		}

		public ICommand ZoomOutCommand
		{
			get => (ICommand)GetValue(ZoomOutCommandProperty);
			set => SetValue(ZoomOutCommandProperty, value);
		}

		public ICommand ResetSelectionCommand
		{
			get => (ICommand)GetValue(ResetSelectionCommandProperty);
			set => SetValue(ResetSelectionCommandProperty, value);
		}

		public bool IsDragging
		{
			get => (bool)GetValue(IsDraggingProperty);
			private set => SetValue(IsDraggingPropertyKey, value);
		}

		public bool IsDraggingTrim
		{
			get => (bool)GetValue(IsDraggingTrimProperty);
			private set => SetValue(IsDraggingTrimProperty, value);
		}

	    /// <summary>
	    /// Parts of the _slider template, looked up by name on the first SetTimeHintPosition call
	    /// and cached.
	    /// </summary>
	    private UIElement _timeHint;
	    private UIElement _timeHintArrow;
		private UIElement _selectionRange;

		/// <summary>
		/// What a captured drag moves: the slider value (Default) or one end of the slider's
		/// selection range.
		/// </summary>
		private enum TrackMouseCaptureMode
		{
			Default,
			SelectionStart,
			SelectionEnd
		}

		/// <summary>
		/// Found in the template of the first slider pressed and reused for every later press.
		/// </summary>
		private Track _track;
		private TrackMouseCaptureMode _mouseCaptureMode;
		/// <summary>
		/// Playing state saved at mouse-down, so mouse-up can resume the playback that the drag
		/// paused.
		/// </summary>
		private bool _isPlayingBeforeMouseCaptured;
		/// <summary>
		/// Pointer offset inside the grabbed thumb, subtracted from pointer positions while
		/// dragging so the edge does not jump. For the start thumb, a press at X 3 in a 10-wide
		/// thumb gives -8, so values are read 8 px right of the pointer, one past the thumb's right
		/// edge.
		/// </summary>
		private Vector _mouseCaptureOffset;

		/// <summary>
		/// Every press pauses playback and starts a capture; the mode stays Default, moving the
		/// playhead, unless the press hit a selection thumb.
		/// </summary>
		private void OnSliderMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (!(sender is Slider slider))
			{
				return;
			}

			IsDragging = true;
			_isPlayingBeforeMouseCaptured = IsPlaying;
			IsPlaying = false;

			_mouseCaptureMode = TrackMouseCaptureMode.Default;

			if (_track == null)
			{
				// The lookup runs once, in the first slider's template, and the cached track is
				// then used for any slider.
				_track = slider.Template.FindName("PART_Track", slider) as Track;
			}

			// OriginalSource is the innermost element hit, so matching its name detects presses on
			// the thumbs inside the slider template.
			if (e.OriginalSource is FrameworkElement { Name: "PART_SelectionStartThumb" } selectionStartThumb)
			{
				IsDraggingTrim = true;
				slider.Cursor = System.Windows.Input.Cursors.SizeWE;
				_mouseCaptureMode = TrackMouseCaptureMode.SelectionStart;
	            // The playhead thumb is hidden while a trim edge is dragged, and it is shown again
	            // on mouse-up.
	            _track.Thumb.Visibility = Visibility.Hidden;
				_mouseCaptureOffset = new Vector(e.GetPosition(selectionStartThumb).X - selectionStartThumb.ActualWidth - 1, 0);
			}
			else if (e.OriginalSource is FrameworkElement { Name: "PART_SelectionEndThumb" } selectionEndThumb)
			{
				IsDraggingTrim = true;
				slider.Cursor = System.Windows.Input.Cursors.SizeWE;
				_mouseCaptureMode = TrackMouseCaptureMode.SelectionEnd;
	            _track.Thumb.Visibility = Visibility.Hidden;
				_mouseCaptureOffset = new Vector(e.GetPosition(selectionEndThumb).X - 1, 0);
			}

			// ResetSelectionCommand runs on every press, thumb presses included, before capture
			// starts.
			ResetSelectionCommand?.Execute(null);
			// Capture sends later move and up events to the slider even when the pointer leaves
			// it; those handlers test IsMouseCaptured.
			slider.CaptureMouse();
		}

		private void OnSliderMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (!(sender is Slider slider))
			{
				_mouseCaptureOffset = default;
				return;
			}

			slider.Cursor = System.Windows.Input.Cursors.Arrow;

			// Only a press that took capture restores playback, commits a value and clears the
			// drag flags. The cursor, thumb visibility and offset are reset in every case.
			if (slider.IsMouseCaptured)
			{
				IsPlaying = _isPlayingBeforeMouseCaptured;
				Point position = e.GetPosition(slider);
				switch (_mouseCaptureMode)
				{
					// A trim drag snaps the playhead to the edge it moved; a track drag sets the
					// value under the pointer.
					case TrackMouseCaptureMode.SelectionStart:
						slider.Value = slider.SelectionStart;
						break;
					case TrackMouseCaptureMode.SelectionEnd:
						slider.Value = slider.SelectionEnd;
						break;
					default:
						slider.Value = _track.ValueFromPoint(position);
						break;
				}

				slider.ReleaseMouseCapture();
				IsDragging = false;
				IsDraggingTrim = false;
			}
			if (_track?.Thumb != null)
			{
				_track.Thumb.Visibility = Visibility.Visible;
			}
			_mouseCaptureOffset = default;
		}

		private void OnSliderMouseMove(object sender, MouseEventArgs e)
		{
			if (!(sender is Slider slider))
			{
				return;
			}

			// Acts only while the slider holds capture, so hovering changes nothing.
			if (slider.IsMouseCaptured)
			{
				// Subtracting the offset maps the pointer to the grabbed edge; ValueFromPoint
				// turns that track coordinate into a slider value.
				Point position = e.GetPosition(slider) - _mouseCaptureOffset;

				switch (_mouseCaptureMode)
				{
					case TrackMouseCaptureMode.SelectionStart:
						slider.SelectionStart = _track.ValueFromPoint(position);
						break;
					case TrackMouseCaptureMode.SelectionEnd:
						slider.SelectionEnd = _track.ValueFromPoint(position);
						break;
					default:
						slider.Value = _track.ValueFromPoint(position);
						break;
				}

				SetTimeHintPosition(position);
			}
		}

		private void OnSliderMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// With either Ctrl key down, a positive Delta zooms in and a zero or negative Delta
			// zooms out. An unbound command is skipped.
			if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
			{
				ICommand command =
					e.Delta > 0
						? ZoomInCommand
						: ZoomOutCommand;
				if (command == null)
				{
					return;
				}
				command.Execute(null);
				return;
			}

			if (sender is FrameworkElement fe)
			{
				// Without Ctrl, the wheel pans the nearest ancestor ScrollViewer by Delta pixels;
				// one notch of +120 lowers the offset by 120.
				ScrollViewer scrollViewer = fe.TryFindParent<ScrollViewer>();
				scrollViewer?.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - e.Delta);
			}
		}

		private void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			// Keeps the hint with the pointer while content scrolls under a drag.
			if (_slider.IsMouseCaptured)
			{
				SetTimeHintPosition(Mouse.GetPosition(_slider) + _mouseCaptureOffset);
			}

			if (e.ExtentWidthChange != 0)
			{
				if (sender is ScrollViewer scrollViewer)
				{
					Point mousePosition = Mouse.GetPosition(scrollViewer);
					// Keeps the content under the mouse fixed as the extent changes: mouse at 200
					// in an 800 viewport gives 0.25, so an extent growth of 400 moves the offset
					// by 100.
					double percentage = mousePosition.X / e.ViewportWidth;
					double top = scrollViewer.HorizontalOffset + percentage * e.ExtentWidthChange;
					// A zero ViewportWidth with the mouse at X 0 gives 0/0, which is NaN; no
					// scroll happens then.
					if (double.IsNaN(top))
					{
						return;
					}
					scrollViewer.ScrollToHorizontalOffset(top);
				}
			}
		}

		private void OnExtentRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
		{
			// Marking the request handled stops ancestor ScrollViewers from scrolling
			// automatically to bring this element into view.
			e.Handled = true;
		}

		/// <summary>
		/// Places the hint and its arrow on the template canvas at position.X in slider
		/// coordinates, clamped at the control's edges.
		/// </summary>
		private void SetTimeHintPosition(Point position)
		{
			if (_timeHint == null)
			{
	            _timeHint = _slider.Template.FindName("PART_TimeHint", _slider) as UIElement;
			}

			if (_timeHintArrow == null)
			{
				_timeHintArrow = _slider.Template.FindName("PART_TimeHintArrow", _slider) as UIElement;
			}

			if (_selectionRange == null)
			{
				_selectionRange = _slider.Template.FindName("PART_SelectionRange", _slider) as FrameworkElement;
			}

			// The same point in this control's coordinates, used to test against the control's own
			// width.
			Point parentPosition = _slider.TranslatePoint(position, this);

			double left = position.X;
			double transformLeft = position.X;

			// While a trim edge is dragged, the hint stays outside the range: at most range start
			// minus 1 for the start thumb, at least range end minus 1 for the end thumb.
			if (_slider.IsMouseCaptured && _selectionRange != null)
			{
				switch (_mouseCaptureMode)
				{
					case TrackMouseCaptureMode.SelectionStart:
						double rangeLeft = Canvas.GetLeft(_selectionRange);
						transformLeft = left = Math.Min(transformLeft, rangeLeft - 1);
						break;
					case TrackMouseCaptureMode.SelectionEnd:
						double rangeRight = Canvas.GetLeft(_selectionRange) + _selectionRange.RenderSize.Width;
						transformLeft = left = Math.Max(transformLeft, rangeRight - 1);
						break;
				}
			}

			// Near the right edge, the hint is clamped to keep half its width plus 1 inside the
			// control. The arrow may go to within its own width of the edge, but not past the
			// slider. With a 500-wide control and an 80-wide hint, clamping starts past X 460.
			if (parentPosition.X > ActualWidth - _timeHint.RenderSize.Width / 2)
			{
				var parentLeft = TranslatePoint(new Point(ActualWidth - _timeHintArrow.RenderSize.Width, 0), _slider);
				left = Math.Min(left, Math.Min(parentLeft.X, _slider.ActualWidth));
				transformLeft = Math.Min(transformLeft, TranslatePoint(new Point(ActualWidth - _timeHint.RenderSize.Width / 2 - 1, 0), _slider).X);
			}
			else if (parentPosition.X < _timeHint.RenderSize.Width / 2)
			{
				// Mirror clamp at the left edge: the hint keeps half its width plus 1 in, and the
				// arrow keeps its own width minus 1 in, but not below 0.
				var parentLeft = TranslatePoint(new Point(_timeHintArrow.RenderSize.Width - 1, 0), _slider);
				left = Math.Max(left, Math.Max(parentLeft.X, 0));
				transformLeft = Math.Max(transformLeft, TranslatePoint(new Point(_timeHint.RenderSize.Width / 2 + 1, 0), _slider).X);
			}

			// Separate X values let the arrow stay closer to the pointer than the hint body.
			Canvas.SetLeft(_timeHintArrow, left);
			Canvas.SetLeft(_timeHint, transformLeft);
		}
}
