/*
 * A single upscale item view bound to an IExtensionItem. It slides horizontally through a
 * TranslateTransform and switches between enter and exit visual states based on which side it was
 * moved to. It raises Removing when its remove button is clicked.
 */
using Common.Infrastructure.Logics;
using Common.Infrastructure.Utils;
using Luminar.DAM.Core.Extensions.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Luminar5.UI.Views.RightPanel.Library
{
	/// <summary>
	/// Interaction logic for UpscaleItemControl.xaml
	/// </summary>
	public partial class UpscaleItemControl : UserControl
	{
		/// <summary>
		/// The event passes the control itself, so the listener can find it and remove it.
		/// </summary>
		public event Action<UpscaleItemControl> Removing;

		public IExtensionItem Model { get; }
		public bool IsLeftHidden { get; private set; }
		public bool IsRightHidden { get; private set; }

		public UpscaleItemControl(IExtensionItem model)
		{
			Model = model;
			DataContext = model;
			// Both sides count as hidden until SetPosition is first called.
			IsLeftHidden = true;
			IsRightHidden = true;
			InitializeComponent();
		}

		internal void SetPosition(double offset)
		{
			// Clearing the X animation first lets the new local value take effect instead of a
			// running animation's value.
			Translate.BeginAnimation(TranslateTransform.XProperty, null);
			Translate.X = offset;
			TryExit(offset);
		}

		internal void GoToEnterPumpy()
		{
			VisualStateManager.GoToElementState(this, "EnterPumpyState", false);
		}

		private void GoToEnter()
		{
			VisualStateManager.GoToElementState(this, "EnterState", false);			
		}

		internal void GoToExit()
		{
			VisualStateManager.GoToElementState(this, "ExitState", false);
		}

		private void TryExit(double translateTo)
		{
			// A negative offset hides the item on the left, a positive one on the right, and zero
			// shows it. For example, -120 gives left hidden, so the item goes to EnterState and
			// then ExitState.
			IsLeftHidden = translateTo < 0;
			IsRightHidden = translateTo > 0;
			GoToEnter();
			if (IsLeftHidden || IsRightHidden)
				GoToExit();
		}

		private void OnRemoveClick(object sender, RoutedEventArgs e)
		{
			Removing?.Invoke(this);
		}
	}
}
