using System.Windows.Controls;

namespace Luminar5.UI.Views.RightPanel.Library.Panorama
{
	/// <summary>
	/// The list of the objects marked on the panorama video's strip.
	/// </summary>
	public class VideoObjectsListBox : ListBox
	{
	}
}
