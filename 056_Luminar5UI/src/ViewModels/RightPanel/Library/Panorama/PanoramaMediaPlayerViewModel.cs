/*
 * Holds bindable state for a video player: the source, the playing flag, the position, the
 * duration and two control sizes. Changing IsPlaying runs a hook before the new value is stored.
 * Switching it from false to true raises PlayingStarted.
 */
using Common.MVVM;
using System;
using System.Windows;
namespace Luminar5.UI.ViewModels.RightPanel.Library.Panorama;

public class PanoramaMediaPlayerViewModel : ObservableItem
{
    /// <summary>
    /// Raised with no arguments when IsPlaying changes from false to true.
    /// </summary>
    public event Action PlayingStarted;

    #region Private Fields

    private string _videoSource;

    private bool _isPlaying;
    private TimeSpan _currentPosition;
    private TimeSpan _duration;
    private Size _mediaControlSize;
    private Size _controlSize;

    #endregion


    #region Public Properties

    public TimeSpan CurrentPosition
    {
        get => _currentPosition;
        set => SetProperty(ref _currentPosition, value);
    }

    public bool IsPlaying
    {
        get => _isPlaying;
        set
        {
            // Assigning the current value again runs no hook. Because the hook runs before
            // SetProperty, PlayingStarted handlers still read the old IsPlaying value.
            if (_isPlaying != value)
            {
                if (value)
                {
                    OnPause();
                }
                else
                {
                    OnPlay();
                }

                SetProperty(ref _isPlaying, value);
            }
        }
    }

    public string VideoSource
    {
        get => _videoSource;
        set
        {
            if (_videoSource != value)
            {
                SetProperty(ref _videoSource, value);
            }
        }
    }

    public TimeSpan Duration
    {
        get => _duration;
        set => SetProperty(ref _duration, value);
    }

    public Size MediaControlSize
    {
        get => _mediaControlSize;
        set => SetProperty(ref _mediaControlSize, value);
    }

    public Size ControlSize
    {
        get => _controlSize;
        set => SetProperty(ref _controlSize, value);
    }

    #endregion


    #region Private Methods

    private void OnPlay()
    {

    }

    private void OnPause()
    {
        PlayingStarted?.Invoke();
    }
    #endregion

}
