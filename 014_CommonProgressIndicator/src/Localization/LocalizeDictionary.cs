namespace Common.ProgressIndicator.Localization
{
	/// <summary>
	/// The keys of the strings this part shows; a key is the English text the translator looks up.
	/// </summary>
	static class LocalizeDictionary
	{
		public const string Canceling = nameof(Canceling);
	}
}
