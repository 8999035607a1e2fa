namespace Common.Core.Interfaces.History
{
	/// <summary>
	/// The translated names of the history steps that deleting filters writes.
	/// </summary>
	public interface IHistoryStepNamesProvider
	{
		string GetDeleteFilterText(string deletedFilterName);

		string DeleteAllFiltersText(string layerName);
	}
}
