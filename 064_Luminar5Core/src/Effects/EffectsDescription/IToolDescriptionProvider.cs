/*
 * Supplies the tool description data as one raw JSON string.
 */
namespace Luminar5.Core.Effects.EffectsDescription;

public interface IToolDescriptionProvider
{
	string GetDescriptionJson();
}
