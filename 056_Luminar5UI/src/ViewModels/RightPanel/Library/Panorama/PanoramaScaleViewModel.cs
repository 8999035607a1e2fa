/*
 * Keeps a zoom slider in step with the panorama render manager. After InitZoomSlider, scale
 * changes from the renderer update ZoomValue, and slider changes are pushed back through
 * ZoomChangedCommand. The zoom in and zoom out buttons move the value across ten equal steps
 * between the minimum and maximum zoom. CleanZoomSlider turns the syncing off until the next
 * initialisation.
 */
using System;
using Common.Core.Interfaces;
using Common.MVVM;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Panorama;

public class PanoramaScaleViewModel : ObservableItem
{
    private readonly IPanoramaRenderManager _renderManager;
    /// <summary>
    /// Smallest scale difference that counts as a change, so renderer echoes of the slider's own
    /// value are not written back.
    /// </summary>
    private const double Tolerance = 0.0001;
    private const int CountSteps = 10;
    private DelegateCommand _zoomChangedCommand;
    private DelegateCommand _zoomInCommand;
    private DelegateCommand _zoomOutCommand;

    private double _minZoomValue;
    private double _maxZoomValue;
    private double _zoomValue;
    private bool _isInit;
    private double _stepValue;

    public double MaxZoomValue
    {
        get => _maxZoomValue;
        set => SetProperty(ref _maxZoomValue, value);
    }

    public double MinZoomValue
    {
        get => _minZoomValue;
        set => SetProperty(ref _minZoomValue, value);
    }

    public double ZoomValue
    {
        get => _zoomValue;
        set => SetProperty(ref _zoomValue, value);
    }

    public DelegateCommand ZoomChangedCommand => _zoomChangedCommand ??= new DelegateCommand(ZoomChangedCommandExecute);

    public DelegateCommand ZoomInCommand => _zoomInCommand ??= new DelegateCommand(ZoomInCommandExecute, ZoomInCommandCanExecute);

    public DelegateCommand ZoomOutCommand => _zoomOutCommand ??= new DelegateCommand(ZoomOutCommandExecute, ZoomOutCommandCanExecute);

    public PanoramaScaleViewModel(IPanoramaRenderManager renderManager)
    {
        _renderManager = renderManager;
    }

    /// <summary>
    /// Restores placeholder values from 1 to 10 and stops syncing. _stepValue is left as it was.
    /// </summary>
    public void CleanZoomSlider()
    {
        _isInit = false;
        ZoomValue = 1.0;
        MaxZoomValue = 10.0;
        MinZoomValue = 1.0;
    }

    /// <summary>
    /// The minimum is the smaller of the fit-to-screen scale and the image's MinZoom, so fitting is
    /// always reachable. For example, a minimum of 0.5 and a maximum of 8 give a step of 0.75.
    /// Nothing happens when there is no image state.
    /// </summary>
    public void InitZoomSlider()
    {
        if (_renderManager.ImageState == null)
            return;

        _isInit = true;

        var fitScale = _renderManager.ImageState.GetFitToScreenScale();
        ZoomValue = _renderManager.ImageState.ImageStateInfo.Scale;
        MaxZoomValue = _renderManager.ImageState.MaxZoom;
        MinZoomValue = fitScale < _renderManager.ImageState.MinZoom
            ? fitScale
            : _renderManager.ImageState.MinZoom;
        _stepValue = (MaxZoomValue - MinZoomValue) / CountSteps;

        _renderManager.ScaleChanged += OnScaleChanged;
    }

    private void OnScaleChanged(double scale)
    {
        if (!_isInit)
            return;
        if (Math.Abs(scale - ZoomValue) > Tolerance)
        {
            ZoomValue = scale;
        }
    }

    /// <summary>
    /// Pushes the slider value to the image state, then re-evaluates both buttons, since either
    /// limit may now be reached or left.
    /// </summary>
    private void ZoomChangedCommandExecute()
    {
        if (!_isInit)
            return;
        _renderManager.ImageState.ZoomScaleChange(ZoomValue);

        ZoomOutCommand.RaiseCanExecuteChanged();
        ZoomInCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// From a zoom of 2.0 with minimum 0.5 and step 0.75, the current step is 2, so zooming in
    /// moves to step 3 and sets ZoomValue to 2.75.
    /// </summary>
    private void ZoomInCommandExecute()
    {
        var step = GetCurrentStep();
        step = step < CountSteps ? step + 1 : CountSteps;
        SetStep(step);
    }

    private void ZoomOutCommandExecute()
    {
        var step = GetCurrentStep();
        step = step > 0 ? step - 1 : 0;
        SetStep(step);
    }

    /// <summary>
    /// The buttons compare for exact equality, so they disable only when ZoomValue sits exactly on
    /// a limit.
    /// </summary>
    private bool ZoomInCommandCanExecute()
    {
        return ZoomValue != MaxZoomValue;
    }

    private bool ZoomOutCommandCanExecute()
    {
        return ZoomValue != MinZoomValue;
    }

    /// <summary>
    /// Rounds to the nearest step, so a value set between steps by the slider snaps to the closest
    /// one before moving.
    /// </summary>
    private int GetCurrentStep()
    {
        return (int)Math.Round((ZoomValue - MinZoomValue) / _stepValue);
    }

    /// <summary>
    /// Only ZoomValue changes here. The render manager's scale is changed in
    /// ZoomChangedCommandExecute, and the result is clamped to MaxZoomValue.
    /// </summary>
    private void SetStep(int step)
    {
        var zoomValue = (MinZoomValue + _stepValue * step);
        if (zoomValue > MaxZoomValue)
            zoomValue = MaxZoomValue;
        ZoomValue = zoomValue;
    }
}
