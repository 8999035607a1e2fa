namespace Common.Core.Interfaces.Filters
{
	/// <summary>
	/// Supplies the raw filter info data of the running edition.
	/// </summary>
	public interface IFiltersInfoProvider
	{
		byte[] GetFiltersInfo();
	}
}
