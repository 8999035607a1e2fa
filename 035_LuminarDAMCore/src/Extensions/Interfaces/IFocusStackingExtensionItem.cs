/*
 * Adds an integer position to extension items used for focus stacking.
 */
namespace Luminar.DAM.Core.Extensions.Interfaces
{
    public interface IFocusStackingExtensionItem : IExtensionItemBase
    {
        int Index { get; set; }
    }
}
