/*
 * Adds an exposure value to extension items used in HDR merging.
 */
namespace Luminar.DAM.Core.Extensions.Interfaces
{
    public interface IHdrMergeExtensionItem : IExtensionItemBase
    {
        double Ev { get; set; }
    }
}
