namespace Common.Web.Interfaces
{
    /// <summary>
    /// The freemium offer's data.
    /// </summary>
    public interface IFreemiumLoader
    {
    }
}
