/*
 * Kinds of entries in an effects layout, from parameters and labels to specialised controls such
 * as curves.
 */
namespace Luminar5.Core.Effects.EffectsLayout.DataModels;

public enum LayoutItemType
{
	Parameter,
	Label,
	Separator,
	Tabs,
	Curves,
	PopUpTabs,
	LightTabs,
	LayerBlendMode,
	Error,
	WhiteBalance,
	CameraProfile,
	ItemsEnablingSwitch,
	PresetsComboBox,
	DepthMask,
	FocusDistance,
	VisualSwitcher
}
