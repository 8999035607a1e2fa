/*
 * Onboarding identifiers; their values are implicit, so reordering the members changes the
 * underlying integers.
 */
namespace Luminar.UI.Enums
{
	public enum VersionOnboardingEnum
	{
		MergeLayers,
		PostCropVignette,
		AutoAdjust,
		Export,
		TopBarOnboard,
		Advanced
	}
}
