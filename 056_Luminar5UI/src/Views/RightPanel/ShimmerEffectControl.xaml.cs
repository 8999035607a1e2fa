using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Logics.Loggers;

namespace Luminar5.UI.Views.RightPanel;

/// <summary>
/// Interaction logic for ShimmerEffectControl.xaml
/// </summary>
public partial class ShimmerEffectControl : UserControl
{
	/// <summary>
	/// Delay in milliseconds before the shimmer is shown, so loads shorter than 300 ms never flash
	/// the effect.
	/// </summary>
	private const int ShowAnimationDelay = 300;
	private CancellationTokenSource _tokenSource;

	/// <summary>
	/// Is control animating identifier.
	/// </summary>
	public static readonly DependencyProperty IsAnimatingProperty = DependencyProperty.Register(nameof(IsAnimating),
		typeof(bool?), typeof(ShimmerEffectControl),
		new PropertyMetadata(null, (s, e) =>
		{
			(s as ShimmerEffectControl)?.OnIsAnimatingChanged(e);
		}));

	/// <summary>
	/// Represents the content displayed by a shimmer effect control.
	/// </summary>
	public static readonly DependencyProperty ShimmerContentProperty =
		DependencyProperty.Register(nameof(ShimmerContent), typeof(UIElement), typeof(ShimmerEffectControl), new PropertyMetadata());

	/// <summary>
	/// Est-ce que le controle est en animation?
	/// </summary>
	public bool? IsAnimating
	{
		get => (bool?)GetValue(IsAnimatingProperty);
		set => SetValue(IsAnimatingProperty, value);
	}

	public UIElement ShimmerContent
	{
		get => (UIElement)GetValue(ShimmerContentProperty);
		set => SetValue(ShimmerContentProperty, value);
	}

	public ShimmerEffectControl()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Действия, необходимые при изменении свойства IsAnimating
	/// </summary>
	/// <param name="e">Аргументы</param>
	private void OnIsAnimatingChanged(DependencyPropertyChangedEventArgs e)
	{
		// Null, false and true are all distinct values; every transition other than to true stops
		// the animation.
		if (e.OldValue != e.NewValue)
		{
			if (e.NewValue is true)
			{
				StartAsync();
			}
			else
			{
				Stop();
			}
		}
	}

	/// <summary>
	/// Метод, запускающий анимацию загрузки
	/// </summary>
	private async void StartAsync()
	{
		try
		{
			// Cancels any pending delay from an earlier start so only the latest start can reach
			// the show state.
			_tokenSource?.Cancel();
			_tokenSource = new CancellationTokenSource();
			// A cancelled delay throws here, skipping RunState and ending in the catch block with
			// a warning log.
			await StartRunWithDelayAsync(_tokenSource.Token);
			VisualStateManager.GoToState(this, "RunState", false);
		}
		catch (Exception e)
		{
			Log.Warning("Error while showing shimmer effect animation. " + e.Message);
		}
	}

	/// <summary>
	/// Метод, останавливающий анимацию загрузки
	/// </summary>
	private void Stop()
	{
		_tokenSource?.Cancel();
		// A fresh source is created so a later Stop or Start always has a token to cancel.
		_tokenSource = new CancellationTokenSource();
		// StopState is applied before HideState, so the animation halts first and the content is
		// then hidden.
		VisualStateManager.GoToState(this, "StopState", false);
		VisualStateManager.GoToState(this, "HideState", false);
	}

	private async Task StartRunWithDelayAsync(CancellationToken token)
	{
		await Task.Delay(ShowAnimationDelay, token).KeepContext();

		// Guards against cancellation that arrives after the delay has finished but before this
		// continuation runs.
		if (!token.IsCancellationRequested)
		{
			VisualStateManager.GoToState(this, "ShowState", false);
		}
	}
}
