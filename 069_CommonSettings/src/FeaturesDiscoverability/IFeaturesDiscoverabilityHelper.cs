namespace Common.Settings.FeaturesDiscoverability
{
    /// <summary>
    /// Tells which features the user has not opened yet (they carry a "new" badge) and remembers
    /// the ones seen.
    /// </summary>
    public interface IFeaturesDiscoverabilityHelper
    {
        bool IsNew(DiscoverableFeatures feature);

        void MarkAsSeen(DiscoverableFeatures feature);
    }
}
