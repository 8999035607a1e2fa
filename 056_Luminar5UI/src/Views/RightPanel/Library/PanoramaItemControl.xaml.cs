/*
 * Positions one panorama card horizontally through the Translate transform's X value and switches
 * its visual state once that position leaves the visible strip. SetPosition jumps straight to an
 * offset, and the four Shift methods animate one ItemWidth left or right, with either a stronger
 * or a gentler back-ease overshoot. Every move passes its destination to TryExit, which stores it
 * in _targetX for the next shift and recomputes the IsLeftHidden and IsRightHidden flags. The
 * remove button only raises Removing, and the listener decides what happens to the card.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Luminar.DAM.Core.Extensions.Interfaces;

namespace Luminar5.UI.Views.RightPanel.Library;

/// <summary>
/// Interaction logic for PanoramaItemControl.xaml
/// </summary>
public partial class PanoramaItemControl : UserControl
{
	/// <summary>
	/// Stronger overshoot (amplitude 0.5) for the pumpy shifts; its duration is assigned on every
	/// call before starting.
	/// </summary>
	private DoubleAnimation _shiftPumpyAnimation;

	private DoubleAnimation _shiftAnimation;

	/// <summary>
	/// Destination of the most recent move. It is null until the first SetPosition or shift, when
	/// shifts fall back to the current Translate.X.
	/// </summary>
	private double? _targetX;

	public event Action<PanoramaItemControl>? Removing;

	public IBracketExtensionItem Model { get; }

	public bool IsLeftHidden { get; private set; }

	public bool IsRightHidden { get; private set; }

	public PanoramaItemControl(IBracketExtensionItem model)
	{
		Model = model;
		base.DataContext = model;
		// Both flags start true, so the card counts as hidden until a move runs TryExit.
		IsLeftHidden = true;
		IsRightHidden = true;
		InitializeComponent();
		InitAnimations();
	}

	private void InitAnimations()
	{
		_shiftPumpyAnimation = new DoubleAnimation
		{
			EasingFunction = new BackEase
			{
				Amplitude = 0.5,
				EasingMode = EasingMode.EaseOut
			}
		};
		_shiftAnimation = new DoubleAnimation
		{
			Duration = PanoramaHostControl.DefaultDuration.TimeSpan,
			EasingFunction = new BackEase
			{
				Amplitude = 0.2,
				EasingMode = EasingMode.EaseOut
			}
		};
	}

	internal void SetPosition(double offset)
	{
		// Passing null removes any running or held animation on X; otherwise the animated value
		// would keep overriding the local value set next.
		Translate.BeginAnimation(TranslateTransform.XProperty, null);
		Translate.X = offset;
		TryExit(offset);
	}

	internal void ShiftLeftPumpy()
	{
		// Each shift moves exactly one card width from the last target X, so a rapid second shift
		// stays on the item grid even while the previous animation is still running.
		double targetX = (_targetX ?? Translate.X) - PanoramaHostControl.ItemWidth;
		_shiftPumpyAnimation.To = targetX;
		_shiftPumpyAnimation.Duration = PanoramaHostControl.DefaultDuration.TimeSpan;
		Translate.BeginAnimation(TranslateTransform.XProperty, _shiftPumpyAnimation);
		TryExit(targetX);
	}

	internal void ShiftLeft()
	{
		double targetX = (_targetX ?? Translate.X) - PanoramaHostControl.ItemWidth;
		_shiftAnimation.To = targetX;
		_shiftAnimation.Duration = PanoramaHostControl.DefaultDuration.TimeSpan;
		Translate.BeginAnimation(TranslateTransform.XProperty, _shiftAnimation);
		TryExit(targetX);
	}

	internal void ShiftRightPumpy()
	{
		double targetX = (_targetX ?? Translate.X) + PanoramaHostControl.ItemWidth;
		_shiftPumpyAnimation.To = targetX;
		_shiftPumpyAnimation.Duration = PanoramaHostControl.DefaultDuration.TimeSpan;
		Translate.BeginAnimation(TranslateTransform.XProperty, _shiftPumpyAnimation);
		TryExit(targetX);
	}

	internal void ShiftRight()
	{
		double targetX = (_targetX ?? Translate.X) + PanoramaHostControl.ItemWidth;
		_shiftAnimation.To = targetX;
		_shiftAnimation.Duration = PanoramaHostControl.DefaultDuration.TimeSpan;
		Translate.BeginAnimation(TranslateTransform.XProperty, _shiftAnimation);
		TryExit(targetX);
	}

	internal void GoToEnterPumpy()
	{
		IsLeftHidden = false;
		IsRightHidden = false;
		VisualStateManager.GoToElementState(this, "EnterPumpyState", useTransitions: false);
	}

	private void GoToEnter()
	{
		IsLeftHidden = false;
		IsRightHidden = false;
		VisualStateManager.GoToElementState(this, "EnterState", useTransitions: false);
	}

	internal void GoToExit()
	{
		VisualStateManager.GoToElementState(this, "ExitState", useTransitions: false);
	}

	/// <summary>
	/// GoToEnter first clears both hidden flags, then at most one side is marked hidden. With
	/// ItemWidth 100, a destination below -50 exits left and one above 250 (3 × 100 − 50) exits
	/// right.
	/// </summary>
	private void TryExit(double translateTo)
	{
		_targetX = translateTo;
		GoToEnter();
		if (translateTo < (0.0 - PanoramaHostControl.ItemWidth) / 2.0)
		{
			IsLeftHidden = true;
			GoToExit();
		}
		else if (translateTo > PanoramaHostControl.ItemWidth * 3.0 - PanoramaHostControl.ItemWidth * 0.5)
		{
			IsRightHidden = true;
			GoToExit();
		}
	}

	private void OnRemoveClick(object sender, RoutedEventArgs e)
	{
		// Only raised here; the card does not remove itself.
		this.Removing?.Invoke(this);
	}
}
