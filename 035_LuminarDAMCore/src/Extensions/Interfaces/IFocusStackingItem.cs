/*
 * Adds an integer index to catalog-linked items used in focus stacking.
 */
namespace Luminar.DAM.Core.Extensions.Interfaces
{
    public interface IFocusStackingItem : IExtensionItem
    {
        int Index { get; set; }
    }
}
