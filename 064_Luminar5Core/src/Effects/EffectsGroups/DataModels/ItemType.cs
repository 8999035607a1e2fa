/*
 * Three item kinds used by the effects-groups data models.
 */
namespace Luminar5.Core.Effects.EffectsGroups.DataModels;

public enum ItemType
{
	MPImageLayer,
	MPLayer,
	MPTool
}
