/*
 * Chooses between a detailed and a minimal way of showing items.
 */
namespace Luminar.DAM.Core.Enums
{
    public enum PreferredItemViewTypeEnum
    {
        Detailed,
        Minimal
    }
}
