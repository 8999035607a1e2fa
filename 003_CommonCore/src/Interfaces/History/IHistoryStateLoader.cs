namespace Common.Core.Interfaces.History
{
	/// <summary>
	/// Loads the saved states of a document's history steps; the document's history manager and
	/// the catalogue's preview processor are handed one.
	/// </summary>
	public interface IHistoryStateLoader
	{
	}
}
