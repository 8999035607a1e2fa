/*
 * Slides one item of a horizontal strip by animating the X offset of its TranslateTransform, and
 * switches it between enter and exit visual states. _targetX holds where the last move ends, so
 * each shift steps one ItemWidth from that destination even while an earlier animation is still
 * running. Every move ends in TryExit, which first puts the item in the enter state and then moves
 * it to the exit state if the new offset lies outside the visible range. The remove button only
 * raises Removing with this control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Luminar.DAM.Core.Extensions.Interfaces;

namespace Luminar5.UI.Views.RightPanel.Library;

public partial class HdrItemControl
{
    /// <summary>
    /// Raised from the remove click with this control as the argument; the control does nothing
    /// else on removal.
    /// </summary>
    public event Action<HdrItemControl>? Removing;

    public IBracketExtensionItem Model { get; }

    public bool IsLeftHidden { get; private set; }

    public bool IsRightHidden { get; private set; }

    private DoubleAnimation _shiftPumpyAnimation;
    private DoubleAnimation _shiftAnimation;
    /// <summary>
    /// Destination of the latest move, not the animated current X. Shifts add to it, so two quick
    /// ShiftLeft calls from 0 with ItemWidth 100 end at -200, not at the mid-animation value minus
    /// 100.
    /// </summary>
    private double _targetX;

    public HdrItemControl(IBracketExtensionItem model)
    {
        Model = model;
        DataContext = model;
        // Both flags start true; only GoToEnter and GoToEnterPumpy clear them.
        IsLeftHidden = true;
        IsRightHidden = true;
        InitializeComponent();
        // Read after InitializeComponent, because Translate comes from the XAML.
        _targetX = Translate.X;
        InitAnimations();
    }

    private void InitAnimations()
    {
        _shiftPumpyAnimation = new DoubleAnimation
            {
                EasingFunction = new BackEase { Amplitude = 0.5, EasingMode = EasingMode.EaseOut }
            };
        _shiftAnimation = new DoubleAnimation
            {
                Duration = HdrHostControl.DefaultDuration.TimeSpan,
                EasingFunction = new BackEase { Amplitude = 0.2, EasingMode = EasingMode.EaseOut }
            };
    }

    internal void SetPosition(double offset)
    {
        // Removing the animation first is required; otherwise a running animation keeps overriding
        // the local X set next.
        Translate.BeginAnimation(TranslateTransform.XProperty, null);
        Translate.X = offset;
        _targetX = offset;
        TryExit(offset);
    }

    internal void ShiftLeftPumpy()
    {
        // The compound assignment updates _targetX and gives the new destination in one step.
        var to = _targetX -= HdrHostControl.ItemWidth;
        _shiftPumpyAnimation.To = to;
        _shiftPumpyAnimation.Duration = HdrHostControl.DefaultDuration.TimeSpan;
        Translate.BeginAnimation(TranslateTransform.XProperty, _shiftPumpyAnimation);
        TryExit(to);
    }

    internal void ShiftLeft()
    {
        var to = _targetX -= HdrHostControl.ItemWidth;
        _shiftAnimation.To = to;
        _shiftAnimation.Duration = HdrHostControl.DefaultDuration.TimeSpan;
        Translate.BeginAnimation(TranslateTransform.XProperty, _shiftAnimation);
        TryExit(to);
    }

    internal void ShiftRightPumpy()
    {
        var to = _targetX += HdrHostControl.ItemWidth;
        _shiftPumpyAnimation.To = to;
        _shiftPumpyAnimation.Duration = HdrHostControl.DefaultDuration.TimeSpan;
        Translate.BeginAnimation(TranslateTransform.XProperty, _shiftPumpyAnimation);
        TryExit(to);
    }

    internal void ShiftRight()
    {
        var to = _targetX += HdrHostControl.ItemWidth;
        _shiftAnimation.To = to;
        _shiftAnimation.Duration = HdrHostControl.DefaultDuration.TimeSpan;
        Translate.BeginAnimation(TranslateTransform.XProperty, _shiftAnimation);
        TryExit(to);
    }

    internal void GoToEnterPumpy()
    {
        IsLeftHidden = false;
        IsRightHidden = false;
        VisualStateManager.GoToElementState(this, "EnterPumpyState", false);
    }

    private void GoToEnter()
    {
        IsLeftHidden = false;
        IsRightHidden = false;
        VisualStateManager.GoToElementState(this, "EnterState", false);
    }

    internal void GoToExit()
    {
        VisualStateManager.GoToElementState(this, "ExitState", false);
    }

    private void TryExit(double translateTo)
    {
        // Resetting both flags first means only the side crossed by this move stays marked hidden.
        GoToEnter();

        // With ItemWidth 100, the item exits below -50 or above 250 (three widths minus half a
        // width); anything in between stays in EnterState.
        if (translateTo < -HdrHostControl.ItemWidth/2)
        {
            IsLeftHidden = true;
            GoToExit();
        }
        else if (translateTo > HdrHostControl.ItemWidth * 3 - HdrHostControl.ItemWidth * 0.5)
        {
            IsRightHidden = true;
            GoToExit();
        }
    }
           void OnRemoveClick(object sender, RoutedEventArgs e)
    {
        Removing?.Invoke(this);
    }
}
