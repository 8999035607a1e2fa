/*
 * Plays a muted video through a WinRT MediaPlayer in frame-server mode, copying each decoded frame
 * into a D3D11Image shown by imgVideo at a resolution scaled to the control's size. Bindable
 * dependency properties carry the source, play state, position and duration. While IsPlaying is
 * true, a CompositionTarget.Rendering handler copies the player's position into CurrentPosition
 * each frame. _suppressPositionHandler stops that copy from seeking the player back to the value
 * it just read. Player callbacks are marshalled to the UI thread with Dispatcher.Invoke. On
 * failure the control asks an IVideoFilesHelper to install a missing codec, reports the outcome
 * through ErrorAppeared, and reloads the source if the install succeeded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Common.Core.Interfaces;
using Common.Infrastructure;
using Common.Infrastructure.Logics.Loggers;
using Luminar.DAM.Core.Interfaces;
using Luminar5.UI.Views.RightPanel.Library.Panorama;
using Microsoft.Wpf.Interop.DirectX;
using Windows.Graphics.DirectX.Direct3D11;
using Windows.Media.Core;
using Windows.Media.Playback;
using WinRT;
using MediaPlayer = Windows.Media.Playback.MediaPlayer;

namespace Luminar5.UI.Views.RightPanel.Library;

/// <summary>
/// Interaction logic for PanoramaMediaPlayer.xaml
/// </summary>
public partial class PanoramaMediaPlayer : UserControl
{
	/// <summary>
	/// Resolved lazily from the container on the first failure and reused afterwards.
	/// </summary>
	private IVideoFilesHelper? _videoHelper;

	private MediaPlayer _mfPlayer;

	private D3D11Image _d3dImage;

	/// <summary>
	/// Set only while the rendering handler writes CurrentPosition, so OnCurrentPositionChanged
	/// skips the seek.
	/// </summary>
	private bool _suppressPositionHandler;

	public static readonly DependencyProperty ControlSizeProperty = DependencyProperty.Register("ControlSize", typeof(Size), typeof(PanoramaMediaPlayer), new PropertyMetadata(new Size(0.0, 0.0)));

	public static readonly DependencyProperty CurrentVideoSizeProperty = DependencyProperty.Register("CurrentVideoSize", typeof(Size), typeof(PanoramaMediaPlayer), new PropertyMetadata(new Size(0.0, 0.0)));

	/// <summary>
	/// Callback invoked after a media failure, with true when a codec was installed and the source
	/// reloaded.
	/// </summary>
	public static readonly DependencyProperty ErrorAppearedProperty = DependencyProperty.Register("ErrorAppeared", typeof(Action<bool>), typeof(PanoramaMediaPlayer), new PropertyMetadata(null));

	public static readonly DependencyProperty SkipProperty = DependencyProperty.Register("Skip", typeof(Action), typeof(PanoramaMediaPlayer), new PropertyMetadata(null));

	public static readonly DependencyProperty IsPlayingProperty = DependencyProperty.Register("IsPlaying", typeof(bool), typeof(PanoramaMediaPlayer), new PropertyMetadata(false, OnIsPlayingChanged));

	public static readonly DependencyProperty CurrentPositionProperty = DependencyProperty.Register("CurrentPosition", typeof(TimeSpan), typeof(PanoramaMediaPlayer), new PropertyMetadata(TimeSpan.Zero, OnCurrentPositionChanged));

	/// <summary>
	/// Registered without metadata, so it stays at TimeSpan.Zero until media opens.
	/// </summary>
	public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(TimeSpan), typeof(PanoramaMediaPlayer));

	public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(string), typeof(PanoramaMediaPlayer), new PropertyMetadata(null, OnSourceChanged));

	public static readonly DependencyProperty HidePlaybackControlsProperty = DependencyProperty.Register("HidePlaybackControls", typeof(bool), typeof(PanoramaMediaPlayer), new PropertyMetadata(false));

	public Size ControlSize
	{
		get
		{
			return (Size)GetValue(ControlSizeProperty);
		}
		set
		{
			SetValue(ControlSizeProperty, value);
		}
	}

	public Size CurrentVideoSize
	{
		get
		{
			return (Size)GetValue(CurrentVideoSizeProperty);
		}
		set
		{
			SetValue(CurrentVideoSizeProperty, value);
		}
	}

	public Action<bool> ErrorAppeared
	{
		get
		{
			return (Action<bool>)GetValue(ErrorAppearedProperty);
		}
		set
		{
			SetValue(ErrorAppearedProperty, value);
		}
	}

	public Action Skip
	{
		get
		{
			return (Action)GetValue(SkipProperty);
		}
		set
		{
			SetValue(SkipProperty, value);
		}
	}

	public bool IsPlaying
	{
		get
		{
			return (bool)GetValue(IsPlayingProperty);
		}
		set
		{
			SetValue(IsPlayingProperty, value);
		}
	}

	public TimeSpan CurrentPosition
	{
		get
		{
			return (TimeSpan)GetValue(CurrentPositionProperty);
		}
		set
		{
			SetValue(CurrentPositionProperty, value);
		}
	}

	public TimeSpan Duration
	{
		get
		{
			return (TimeSpan)GetValue(DurationProperty);
		}
		set
		{
			SetValue(DurationProperty, value);
		}
	}

	public string Source
	{
		get
		{
			return (string)GetValue(SourceProperty);
		}
		set
		{
			SetValue(SourceProperty, value);
		}
	}

	public bool HidePlaybackControls
	{
		get
		{
			return (bool)GetValue(HidePlaybackControlsProperty);
		}
		set
		{
			SetValue(HidePlaybackControlsProperty, value);
		}
	}

	public PanoramaMediaPlayer()
	{
		InitializeComponent();
		// Frame-server mode makes the player raise VideoFrameAvailable instead of presenting video
		// itself; the volume is zero and the player is muted.
		_mfPlayer = new MediaPlayer
		{
			IsVideoFrameServerEnabled = true,
			Volume = 0.0,
			IsMuted = true
		};
		_mfPlayer.MediaOpened += OnMediaOpened;
		_mfPlayer.MediaEnded += OnMediaEnded;
		_mfPlayer.MediaFailed += OnMediaFailed;
		_mfPlayer.VideoFrameAvailable += OnVideoFrameAvailable;
		imgVideo.SizeChanged += OnVideoSizeChanged;
		base.Loaded += OnLoaded;
		base.Unloaded += OnUnloaded;
	}

	/// <summary>
	/// Pauses playback and detaches the image but leaves IsPlaying unchanged, so the bound play
	/// state can differ from the player after unloading.
	/// </summary>
	private void OnUnloaded(object sender, RoutedEventArgs e)
	{
		CompositionTarget.Rendering -= OnCompositionTargetRendering;
		imgVideo.Source = null;
		_mfPlayer.Pause();
	}

	private void OnLoaded(object sender, RoutedEventArgs e)
	{
		if (imgVideo.Source == null)
		{
			// The D3D11Image is created once and reattached on later loads. WindowOwner is
			// refreshed on every load from whichever window now hosts the control.
			imgVideo.Source = _d3dImage ?? (_d3dImage = new D3D11Image());
		}
		_d3dImage.WindowOwner = new System.Windows.Interop.WindowInteropHelper(Window.GetWindow(this)).Handle;
	}

	private void OnVideoFrameAvailable(MediaPlayer sender, object args)
	{
		base.Dispatcher.Invoke(delegate
		{
			// Max(1, …) prevents division by zero when the natural size is still zero.
			uint videoWidth = Math.Max(1u, _mfPlayer.PlaybackSession.NaturalVideoWidth);
			uint videoHeight = Math.Max(1u, _mfPlayer.PlaybackSession.NaturalVideoHeight);
			double widthScale = base.ActualWidth * 1.25 / videoWidth;
			double heightScale = base.ActualHeight * 1.25 / videoHeight;
			// The frame is rendered at up to 1.25 times the control's size, never above the
			// natural size and never below a tenth of it. For example, a 400×300 control with
			// 1920×1080 video gives scales of 500/1920 ≈ 0.26 and 375/1080 ≈ 0.35. The smaller
			// value wins, so the frame is rendered at 500×281.
			double quality = Math.Clamp(Math.Min(widthScale, heightScale), 0.1, 1.0);
			_d3dImage?.SetPixelSize((int)(videoWidth * quality), (int)(videoHeight * quality));
			_d3dImage?.Render(delegate(IntPtr ptr)
			{
				using IDirect3DSurface frame = MarshalInspectable<IDirect3DSurface>.FromAbi(ptr);
				sender.CopyFrameToVideoSurface(frame);
			});
		});
	}

	private void OnMediaEnded(MediaPlayer sender, object e)
	{
		base.Dispatcher.Invoke(delegate
		{
			_mfPlayer.Pause();
			IsPlaying = false;
		});
	}

	private void OnMediaOpened(MediaPlayer sender, object e)
	{
		// An open with no buffering and a zero natural size is treated as a failure. OnMediaFailed
		// then receives null args, so e?.Error is null and the codec-install path is tried.
		if (sender.BufferingProgress == 0.0 && sender.PlaybackSession.NaturalVideoWidth == 0 && sender.PlaybackSession.NaturalVideoHeight == 0)
		{
			OnMediaFailed(sender, null);
		}
		else
		{
			base.Dispatcher.Invoke(delegate
			{
				Duration = _mfPlayer.NaturalDuration;
				CurrentVideoSize = new Size(imgVideo.ActualWidth, imgVideo.ActualHeight);
				ControlSize = new Size(base.ActualWidth, base.ActualHeight);
			});
		}
	}

	private void OnMediaFailed(MediaPlayer sender, MediaPlayerFailedEventArgs e)
	{
		base.Dispatcher.Invoke(async delegate
		{
			try
			{
				if (_videoHelper == null)
				{
					_videoHelper = Unity.UnityContainerExtensions.Resolve<IVideoFilesHelper>(Common.Infrastructure.ApplicationEnvironment.IOContainer.Instance, Array.Empty<Unity.Resolution.ResolverOverride>());
				}
				bool isCodecInstalled = false;
				// A decoding error skips the codec install and goes straight to
				// HandleVideoPlaybackError.
				if (e?.Error != MediaPlayerError.DecodingError && await _videoHelper.HandleMissingVideoCodecAsync(Source))
				{
					isCodecInstalled = true;
				}
				if (!isCodecInstalled)
				{
					_videoHelper.HandleVideoPlaybackError(Source);
				}
				ErrorAppeared?.Invoke(isCodecInstalled);
				if (isCodecInstalled)
				{
					_mfPlayer.Source = MediaSource.CreateFromUri(new Uri(Source));
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
		});
	}

	private static void OnIsPlayingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is PanoramaMediaPlayer panoramaMediaPlayer && e.NewValue is bool isPlaying)
		{
			if (isPlaying)
			{
				// At or past the end, playback restarts from zero. Setting CurrentPosition here
				// also seeks through OnCurrentPositionChanged.
				if (panoramaMediaPlayer.CurrentPosition >= panoramaMediaPlayer.Duration)
				{
					panoramaMediaPlayer.CurrentPosition = TimeSpan.Zero;
				}
				panoramaMediaPlayer._mfPlayer.Play();
				// The position is reapplied after Play so playback resumes from the bound value.
				panoramaMediaPlayer._mfPlayer.PlaybackSession.Position = panoramaMediaPlayer.CurrentPosition;
				CompositionTarget.Rendering += panoramaMediaPlayer.OnCompositionTargetRendering;
			}
			else
			{
				panoramaMediaPlayer._mfPlayer.Pause();
				CompositionTarget.Rendering -= panoramaMediaPlayer.OnCompositionTargetRendering;
			}
		}
	}

	private static void OnCurrentPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is PanoramaMediaPlayer panoramaMediaPlayer && e.NewValue is TimeSpan timeSpan)
		{
			// A position past Duration is clamped to Duration, and the end handler then pauses
			// playback and clears IsPlaying. Re-entering with a value equal to Duration does not
			// clamp again, so it falls through to the seek.
			if (timeSpan > panoramaMediaPlayer.Duration)
			{
				panoramaMediaPlayer.CurrentPosition = panoramaMediaPlayer.Duration;
				panoramaMediaPlayer.OnMediaEnded(panoramaMediaPlayer._mfPlayer, new RoutedEventArgs());
			}
			else if (!panoramaMediaPlayer._suppressPositionHandler)
			{
				panoramaMediaPlayer._mfPlayer.PlaybackSession.Position = timeSpan;
			}
		}
	}

	private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		// A null or non-string new value is ignored, so clearing Source leaves the current media
		// loaded. Erase removes the previous video's last frame before the new source opens.
		if (d is PanoramaMediaPlayer panoramaMediaPlayer && e.NewValue is string sourceUrl)
		{
			panoramaMediaPlayer._d3dImage?.Erase();
			panoramaMediaPlayer._mfPlayer.Source = MediaSource.CreateFromUri(new Uri(sourceUrl));
		}
	}

	private void OnSkipForward(object sender, RoutedEventArgs e)
	{
		// Duration is not greater than itself, so this seeks to the end without triggering the end
		// handling.
		CurrentPosition = Duration;
		Skip?.Invoke();
	}

	private void OnRewind(object sender, RoutedEventArgs e)
	{
		CurrentPosition = TimeSpan.Zero;
		Skip?.Invoke();
	}

	private void OnCompositionTargetRendering(object sender, EventArgs e)
	{
		_suppressPositionHandler = true;
		// Reads the player's position into the bound property without seeking back.
		CurrentPosition = _mfPlayer.PlaybackSession.Position;
		_suppressPositionHandler = false;
	}

	private void OnVideoSizeChanged(object sender, SizeChangedEventArgs e)
	{
		CurrentVideoSize = new Size(imgVideo.ActualWidth, imgVideo.ActualHeight);
	}
}
