/*
 * Panorama projection modes; only FishEye carries a Description, giving its display text.
 */
using System.ComponentModel;

namespace Luminar5.UI.Enums
{
	public enum PanoramaModesEnum
	{
		Spherical,
		Cylindrical,
		Mercator,
		Plane,
		[Description("Fisheye")]
		FishEye
	}
}
