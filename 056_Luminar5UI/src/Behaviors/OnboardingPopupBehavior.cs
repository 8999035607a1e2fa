/*
 * Keeps an onboarding popup next to the UI element that the current onboarding page points at, and
 * hides or restores it along with the main window. OnLoaded finds the hosting MainContentView, the
 * popup's window and the onboarding view model, then subscribes to its page-change, open and close
 * events. Each of these events resolves the target element into _currentElement, and SetProperty
 * turns that element's screen position into popup offsets. Moving or resizing the window, or
 * opening the popup, repeats the positioning while the popup is open. For filter steps inside a
 * collapsed expander, the popup stays closed until the expander has expanded and scrolled, then
 * reopens.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Common.Core.Messages;
using Common.Infrastructure.Enums;
using Common.MVVM.Helper;
using Common.MVVM.ViewModels;
using Common.Native.Models;
using Common.UI.Controls;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.Base;
using Luminar.UI.Enums;
using Luminar.UI.ViewModels.VersionOnboarding;
using Luminar5.EducationCenter.ViewModels;
using Luminar5.UI.ViewModels;
using Luminar5.UI.ViewModels.TopToolBar;
using Luminar5.UI.Views;
using Microsoft.Xaml.Behaviors;
using System.Diagnostics.CodeAnalysis;

namespace Luminar5.UI.Behaviors
{
	public class OnboardingPopupBehavior : Behavior<Popup>
	{
		/// <summary>
		/// Bound from outside; OnScrollFinished reopens the popup only while this is true.
		/// </summary>
		public static readonly DependencyProperty IsInProgressProperty = DependencyProperty.Register(nameof(IsInProgress), typeof(bool), typeof(OnboardingPopupBehavior), new PropertyMetadata(false));

		private const int _animationTime = 200;

		/// <summary>
		/// Last horizontal DPI scale seen by OnDpiChanged, used to tell whether the scale really
		/// changed.
		/// </summary>
		private double _dpiOld = 96;
		private MainContentView _parent;
		private Window _mainWindow;
		/// <summary>
		/// Set only when HidePopup itself closed the popup, so ShowPopup never reopens a popup that
		/// was closed for another reason.
		/// </summary>
		private bool _isVisibleBeforeLostFocus;
		private FrameworkElement _currentElement;
		private VersionOnboardingViewModel _onboardingViewModel;
		private Window _topBarParent;

		public bool IsInProgress
		{
			get { return (bool)GetValue(IsInProgressProperty); }
			set { SetValue(IsInProgressProperty, value); }
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			_mainWindow = Application.Current.MainWindow;
			_mainWindow.SizeChanged += OnMainWindowSizeChanged;
			_mainWindow.LocationChanged += OnWindowLocationChanged;
			_mainWindow.DpiChanged += OnDpiChanged;
			_mainWindow.Deactivated += OnWindowDeactivated;
			_mainWindow.Activated += OnWindowActivated;
			_mainWindow.StateChanged += OnWindowStateChanged;

			// Ancestor lookups run on Loaded, when the popup is part of the visual tree.
			AssociatedObject.Loaded += OnLoaded;
			AssociatedObject.Opened += OnOpened;
		}

		private void OnWindowDeactivated(object sender, EventArgs e)
		{
			HidePopup();
		}

		private void OnWindowActivated(object sender, EventArgs e)
		{
			ShowPopup();
		}

		private void OnWindowStateChanged(object sender, EventArgs e)
		{
			if (_mainWindow.WindowState == WindowState.Minimized)
			{
				HidePopup();
			}
			else
			{
				ShowPopup();
			}
		}

		private void ShowPopup()
		{
			if (_isVisibleBeforeLostFocus)
			{
				_isVisibleBeforeLostFocus = false;
				AssociatedObject.IsOpen = true;
			}
		}

		private void HidePopup()
		{
			if (AssociatedObject.IsOpen)
			{
				_isVisibleBeforeLostFocus = true;
				AssociatedObject.IsOpen = false;
			}
		}

		private void OnDpiChanged(object sender, DpiChangedEventArgs e)
		{
			// On a scale change the open popup is closed, then reopened a second later so
			// InitPopup recalculates offsets with the new scale. The reopen is sent through the
			// dispatcher because the delay runs on a thread-pool thread.
			if (AssociatedObject.IsOpen)
			{
				if (_dpiOld != e.NewDpi.DpiScaleX)
				{
					OnClosing();
					Task.Run(async () =>
					{
						await Task.Delay(1000);
						Application.Current.Dispatcher.Invoke(() =>
						{
							OnOpen();
						});
					});
				}
			}

			// Recorded even while the popup is closed, so the next change is compared against the
			// current monitor.
			_dpiOld = e.NewDpi.DpiScaleX;
		}

		private void OnOpened(object sender, EventArgs e)
		{
			SetPopupPosition();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// The ??= lookups run once; later Loaded events reuse the cached parent, window and
			// view model.
			_parent ??= UIHelper.FindParent<MainContentView>(AssociatedObject);
			_topBarParent ??= UIHelper.FindParent<Window>(AssociatedObject);
			_onboardingViewModel ??= (_parent.DataContext as MainContentViewModel).VersionOnboardingViewModel;
			if (_onboardingViewModel == null)
			{
				return;
			}

			_onboardingViewModel.PageChanged += OnPageChanged;
			_onboardingViewModel.Closing += OnClosing;
			_onboardingViewModel.Open += OnOpen;
			// On first launch the popup opens at once for the current page.
			if (_onboardingViewModel.IsNeedFirstLaunch)
			{
				OnOpen();
			}
		}

		private void OnPageChanged()
		{
			string elementName = _onboardingViewModel?.CurrentPage?.NameUIElement;
			if (_onboardingViewModel?.CurrentPage?.ElementStep is VersionFilterStep step)
			{
				_currentElement = _parent == null || string.IsNullOrEmpty(elementName) ? null : FindFilterChild(_parent, elementName, step.FilterType);

				// An expanded filter panel is already laid out, so the popup is positioned at
				// once. A collapsed panel closes the popup, which is positioned and reopened only
				// in OnScrollFinished.
				if (_currentElement is AnimatedExpander expander)
				{
					if (expander.IsExpanded)
					{
						SetProperty();

						return;
					}

					AssociatedObject.IsOpen = false;
					expander.ExpandFinished += OnExpanded;
					expander.AutoScrollFinished += OnScrollFinished;
					return;
				}
			}
			else if (_onboardingViewModel?.CurrentPage?.Name == VersionOnboardingEnum.TopBarOnboard)
			{
				// Top bar targets are searched in the popup's window rather than in
				// MainContentView.
				_currentElement = _topBarParent == null || string.IsNullOrEmpty(elementName) ? null : _topBarParent.FindChild(elementName);
				SetProperty();
			}
			else
			{
				_currentElement = _parent == null || string.IsNullOrEmpty(elementName) ? null : _parent.FindChild(elementName);

				SetProperty();
			}
		}

		private void OnExpanded()
		{
			// On the Advanced page, the outer expander also opens its nested AdvancedToggleButton
			// expander and then unsubscribes, so later expansions do not repeat this.
			if (_onboardingViewModel?.CurrentPage?.Name == VersionOnboardingEnum.Advanced)
			{
				if (_currentElement is AnimatedExpander advanced)
				{
					advanced.ExpandFinished -= OnExpanded;
					if (advanced.FindChild("AdvancedToggleButton") is AnimatedExpander toggle)
					{
						toggle.IsExpanded = true;
					}
				}
			}
		}

		private void OnScrollFinished()
		{
			if (_currentElement is AnimatedExpander expander)
			{
				expander.AutoScrollFinished -= OnScrollFinished;
				// If onboarding ended while the expander was scrolling, the popup stays closed.
				if (IsInProgress)
				{
					SetProperty();
					AssociatedObject.IsOpen = true;
				}
			}
		}

		private void OnClosing()
		{
			if ((AssociatedObject != null) && AssociatedObject.IsOpen)
			{
				AssociatedObject.IsOpen = false;
			}
		}

		private void OnOpen()
		{
			// InitPopup resolves the target for the current page before opening, so the popup is
			// already placed when it appears.
			InitPopup();
			AssociatedObject.IsOpen = true;
		}

		private void OnWindowLocationChanged(object sender, EventArgs e)
		{
			SetPopupPosition();
		}

		private void OnMainWindowSizeChanged(object sender, SizeChangedEventArgs e)
		{
			SetPopupPosition();
		}

		private void SetPopupPosition()
		{
			if (AssociatedObject.IsOpen)
			{
				SetProperty();
			}
		}

		private void SetProperty()
		{
			Point newPoint = CalculateNewPopupPosition();
			// Negative coordinates leave the previous offsets in place. With no target element the
			// point is (0,0), so the popup moves to the origin.
			if (newPoint.X >= 0 && newPoint.Y >= 0)
			{
				AssociatedObject.SetCurrentValue(Popup.HorizontalOffsetProperty, newPoint.X);
				AssociatedObject.SetCurrentValue(Popup.VerticalOffsetProperty, newPoint.Y);
			}
		}

		/// <summary>
		/// Uses the same target lookup as OnPageChanged, but does not wait for expanders.
		/// </summary>
		private void InitPopup()
		{
			string elementName = _onboardingViewModel?.CurrentPage?.NameUIElement;
			if (_onboardingViewModel?.CurrentPage?.ElementStep is VersionFilterStep step)
			{
				_currentElement = _parent == null || string.IsNullOrEmpty(elementName) ? null : FindFilterChild(_parent, elementName, step.FilterType);
			}
			else if (_onboardingViewModel?.CurrentPage?.Name == VersionOnboardingEnum.TopBarOnboard)
			{
				_currentElement = _topBarParent == null || string.IsNullOrEmpty(elementName) ? null : _topBarParent.FindChild(elementName);
			}
			else
			{
				_currentElement = _parent == null || string.IsNullOrEmpty(elementName) ? null : _parent.FindChild(elementName);
			}

			SetProperty();
		}

		private Point CalculateNewPopupPosition()
		{
			Point point = new Point(0, 0);
			// Ratio of monitor DPI to the default. PointToScreen returns device pixels while the
			// popup size is in device-independent units, so sizes are scaled up and the result is
			// scaled back down.
			double dpiMultiplicator = MonitorInfo.Dpi / MonitorInfo.DefaultDpi;
			if (_currentElement != null)
			{
				Point newPoint = _currentElement.PointToScreen(new Point(0, 0));
				double x;
				double y;
				// For filter targets the popup sits to the left, vertically centred on the
				// element. Example: ratio 1.5, element at screen (600, 300) and 100 high, popup
				// 200 by 160. Then x = 600 - 300 = 300 and y = 300 - 30*1.5 = 255, which gives
				// offsets (200, 170).
				if (_currentElement.DataContext is FilterViewModel)
				{
					x = newPoint.X - (AssociatedObject.Width * dpiMultiplicator);
					if (AssociatedObject.Height >= _currentElement.ActualHeight)
					{
						y = newPoint.Y - ((AssociatedObject.Height - _currentElement.ActualHeight) / 2 * dpiMultiplicator);
					}
					else
					{
						y = newPoint.Y + (((_currentElement.ActualHeight - AssociatedObject.Height) / 2) * dpiMultiplicator);
					}
				}
				else if (_currentElement.DataContext is TopToolbarViewModel)
				{
					x = newPoint.X - ((AssociatedObject.Width - _currentElement.ActualWidth) * dpiMultiplicator / 2);
					y = newPoint.Y + (_currentElement.ActualHeight * dpiMultiplicator);
				}
				else
				{
					x = newPoint.X + (_currentElement.ActualWidth * dpiMultiplicator);
					y = newPoint.Y;
				}

				point = new Point(x / dpiMultiplicator, y / dpiMultiplicator);
			}

			return point;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			if (_mainWindow != null)
			{
				_mainWindow.SizeChanged -= OnMainWindowSizeChanged;
				_mainWindow.LocationChanged -= OnWindowLocationChanged;
				_mainWindow.DpiChanged -= OnDpiChanged;
				_mainWindow.Deactivated -= OnWindowDeactivated;
				_mainWindow.Activated -= OnWindowActivated;
				_mainWindow.StateChanged -= OnWindowStateChanged;
			}

			if (AssociatedObject != null)
			{
				AssociatedObject.Loaded -= OnLoaded;
				AssociatedObject.Opened -= OnOpened;
			}
		}

		private static FrameworkElement FindFilterChild(DependencyObject parent, string name, FilterType type)
		{
			if (parent == null || string.IsNullOrEmpty(name))
			{
				return null;
			}

			if (parent is FrameworkElement parentFrameworkElement && parentFrameworkElement.Name == name && parentFrameworkElement.DataContext is BaseFilterViewModel viewModel &&
					viewModel.FilterType == type)
			{
				return parentFrameworkElement;
			}

			FrameworkElement found = null;
			(parent as FrameworkElement)?.ApplyTemplate();
			// Depth-first search; the first match in child order wins.
			var count = VisualTreeHelper.GetChildrenCount(parent);
			for (var i = 0; i < count; i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);
				found = FindFilterChild(child, name, type);

				if (found != null)
				{
					break;
				}
			}

			return found;
		}
	}
}
