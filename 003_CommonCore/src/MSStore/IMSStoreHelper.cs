namespace Common.Core.MSStore
{
    /// <summary>
    /// The Microsoft Store's purchase information, as the program registers it.
    /// </summary>
    public interface IMSStoreHelper
    {
    }
}
