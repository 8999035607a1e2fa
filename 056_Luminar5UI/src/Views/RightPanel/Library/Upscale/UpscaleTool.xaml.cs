/*
 * Drives the drag highlight on Border drop zones in the upscale tool. A Border switches to
 * "DragOver" on enter and back to "Normal" on leave or drop. Borders whose AllowDrop is false are
 * left alone.
 */
using Common.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.Library.Upscale
{
	/// <summary>
	/// Interaction logic for UpscaleTool.xaml
	/// </summary>
	public partial class UpscaleTool : UserControl
	{

		public UpscaleTool()
		{
			InitializeComponent();
		}

		private void OnDragEnter(object sender, DragEventArgs e)
		{
			if(sender is Border border && border.AllowDrop)
			{
				VisualStateManager.GoToElementState(border, "DragOver", true);
			}
		}

		private void OnDragLeave(object sender, DragEventArgs e)
		{
			if (sender is Border border && border.AllowDrop)
			{
				VisualStateManager.GoToElementState(border, "Normal", true);
			}
		}

		/// <summary>
		/// Only the visual state is reset here; the dropped data is not read.
		/// </summary>
		private void OnDrop(object sender, DragEventArgs e)
		{
			if (sender is Border border && border.AllowDrop)
			{
				VisualStateManager.GoToElementState(border, "Normal", true);
			}
		}
	}
}
