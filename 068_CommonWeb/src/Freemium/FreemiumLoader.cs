using Common.Web.Interfaces;

namespace Common.Web.Freemium
{
    /// <summary>
    /// The freemium offer's data, which comes from the account's server; nothing here asks for it.
    /// </summary>
    public class FreemiumLoader : IFreemiumLoader
    {
    }
}
