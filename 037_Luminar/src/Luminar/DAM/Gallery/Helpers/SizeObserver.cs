/*
 * Attached properties that copy an element's ActualWidth and ActualHeight into ObservedWidth and
 * ObservedHeight, so the size can be bound like an ordinary property. Setting Observe to true
 * subscribes to size, visibility and data context changes and copies the current size at once.
 * Setting it to false removes those same three handlers. Size changes and becoming visible copy
 * the size immediately. A data context change queues the copy on the dispatcher instead of reading
 * the size inside the notification.
 */
using System.Windows;
using System.Windows.Threading;

namespace Luminar.DAM.Gallery.Helpers
{
	/// <summary>
	/// Will calculate the actual size after everything else is done and the data is set to the source. Provides also ObservedWith and ObservedHeight
	/// </summary>
	public static class SizeObserver
	{
		/// <summary>
		/// Observe switches tracking on and off. The change callback fires only when the value
		/// actually changes, so setting true twice does not subscribe twice.
		/// </summary>
		public static readonly DependencyProperty ObserveProperty = DependencyProperty.RegisterAttached(
			"Observe", typeof(bool), typeof(SizeObserver), new FrameworkPropertyMetadata(OnObserveChanged));

		/// <summary>
		/// Written only through SetCurrentValue, so a binding placed on ObservedWidth or
		/// ObservedHeight is kept rather than replaced by a local value.
		/// </summary>
		public static readonly DependencyProperty ObservedWidthProperty = DependencyProperty.RegisterAttached(
			"ObservedWidth", typeof(double), typeof(SizeObserver));

		public static readonly DependencyProperty ObservedHeightProperty = DependencyProperty.RegisterAttached(
			"ObservedHeight", typeof(double), typeof(SizeObserver));

		public static bool GetObserve(FrameworkElement frameworkElement)
		{
			return (bool)frameworkElement.GetValue(ObserveProperty);
		}

		public static void SetObserve(FrameworkElement frameworkElement, bool observe)
		{
			frameworkElement.SetValue(ObserveProperty, observe);
		}

		public static double GetObservedWidth(FrameworkElement frameworkElement)
		{
			return (double)frameworkElement.GetValue(ObservedWidthProperty);
		}

		public static void SetObservedWidth(FrameworkElement frameworkElement, double observedWidth)
		{
			frameworkElement.SetValue(ObservedWidthProperty, observedWidth);
		}

		public static double GetObservedHeight(FrameworkElement frameworkElement)
		{
			return (double)frameworkElement.GetValue(ObservedHeightProperty);
		}

		public static void SetObservedHeight(FrameworkElement frameworkElement, double observedHeight)
		{
			frameworkElement.SetValue(ObservedHeightProperty, observedHeight);
		}

		private static void OnObserveChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			// Throws InvalidCastException if Observe is set on a DependencyObject that is not a
			// FrameworkElement.
			var frameworkElement = (FrameworkElement)dependencyObject;

			if ((bool)e.NewValue)
			{
				frameworkElement.SizeChanged += OnFrameworkElementSizeChanged;
				frameworkElement.IsVisibleChanged += OnFrameworkElementIsVisibleChanged;
				frameworkElement.DataContextChanged += FrameworkElementOnDataContextChanged;
				UpdateObservedSizesForFrameworkElement(frameworkElement); //to get the initial size
			}
			else
			{
				frameworkElement.IsVisibleChanged -= OnFrameworkElementIsVisibleChanged;
				frameworkElement.SizeChanged -= OnFrameworkElementSizeChanged;
				frameworkElement.DataContextChanged -= FrameworkElementOnDataContextChanged;
			}
		}

		private static void FrameworkElementOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			UpdateObservedSizesOnDataContextChanged((FrameworkElement)sender);
		}

		private static void OnFrameworkElementIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Only becoming visible triggers a copy; hiding the element leaves the last observed
			// values unchanged.
			if ((bool)e.NewValue)
			{
				UpdateObservedSizesForFrameworkElement((FrameworkElement)sender);
			}
		}

		private static void OnFrameworkElementSizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdateObservedSizesForFrameworkElement((FrameworkElement)sender);
		}

		private static void UpdateObservedSizesForFrameworkElement(FrameworkElement frameworkElement)
		{
			frameworkElement.SetCurrentValue(ObservedWidthProperty, frameworkElement.ActualWidth);
			frameworkElement.SetCurrentValue(ObservedHeightProperty, frameworkElement.ActualHeight);
		}

		private static void UpdateObservedSizesOnDataContextChanged(FrameworkElement frameworkElement)
		{
			// CurrentDispatcher here is the dispatcher of the thread raising DataContextChanged.
			// The queued action reads ActualWidth and ActualHeight when it runs, not at the moment
			// the data context changes.
			Dispatcher.CurrentDispatcher.BeginInvoke((System.Action)(() =>
			{
				frameworkElement.SetCurrentValue(ObservedWidthProperty, frameworkElement.ActualWidth);
				frameworkElement.SetCurrentValue(ObservedHeightProperty, frameworkElement.ActualHeight);
			}));
		}
	}
}
