using System.Threading.Tasks;

namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// Installs template collections from their packed files.
    /// </summary>
    public interface ITemplatesLoader
    {
        /// <summary>
        /// Unpacks and installs the collection; gives the installed collection's id, or the empty
        /// GUID when nothing could be installed.
        /// </summary>
        Task<string> LoadTemplateCollectionAsync(string templateCollectionPath);
    }
}
