/*
 * Template packs, each with a display description attribute.
 */
using System.ComponentModel;

namespace Luminar5.Core.Templates
{
	public enum TemplatePacks
	{
		[Description("Creative Landscape")] CreativeLandscape = 1
	}
}
