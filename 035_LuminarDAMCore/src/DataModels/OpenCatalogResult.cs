namespace Luminar.DAM.Core.DataModels
{
    /// <summary>
    /// How opening a catalogue went: whether it is open, the path it was opened from, and whether
    /// its database could not be opened at all.
    /// </summary>
    public class OpenCatalogResult
    {
        public OpenCatalogResult(bool isCatalogOpened, string catalogPath, bool isDBOpeningFailed = false)
        {
            IsCatalogOpened = isCatalogOpened;
            CatalogPath = catalogPath;
            IsDBOpeningFailed = isDBOpeningFailed;
        }

        public bool IsCatalogOpened { get; }

        public string CatalogPath { get; }

        public bool IsDBOpeningFailed { get; }
    }
}
