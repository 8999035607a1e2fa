using System.Threading.Tasks;

namespace Common.Web.Interfaces
{
    /// <summary>
    /// Requests to the maker's web services.
    /// </summary>
    public interface ISpecialWebHelper
    {
        /// <summary>
        /// The list of the people behind the program, as the About window shows it; empty when it
        /// cannot be had.
        /// </summary>
        Task<string> GetEmployeesListAsync();

        /// <summary>
        /// Whether the maker's web services can be reached.
        /// </summary>
        bool IsInternetAvailable();

        /// <summary>
        /// Whether any network connection is up.
        /// </summary>
        bool IsNetworkAvailable();
    }
}
