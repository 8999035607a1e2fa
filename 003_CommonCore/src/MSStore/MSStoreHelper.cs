namespace Common.Core.MSStore
{
    /// <summary>
    /// The Microsoft Store's purchase information. Nothing here asks the store for a purchase.
    /// </summary>
    public class MSStoreHelper : IMSStoreHelper
    {
    }
}
