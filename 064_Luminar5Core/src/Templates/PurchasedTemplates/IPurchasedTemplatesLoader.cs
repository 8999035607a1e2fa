/*
 * Asynchronously loads purchased template collections, with an overload that takes a collection
 * path.
 */
using System.Threading.Tasks;

namespace Luminar5.Core.Templates.PurchasedTemplates
{
    public interface IPurchasedTemplatesLoader
    {
        Task LoadPurchasedTemplateCollectionAsync();
        Task LoadPurchasedTemplateCollectionAsync(string templateCollectionPath);
    }
}
