using System;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Core.Managers.Nodes
{
    /// <summary>
    /// The catalogue's built-in smart filters: the id each is kept under and the query that
    /// selects its images.
    /// </summary>
    public static class SmartFilterNodeManager
    {
        private const long DefaultSmartFilterIdBase = -100;

        /// <summary>
        /// How long an image counts as recently added or edited.
        /// </summary>
        private static readonly TimeSpan RecentPeriod = TimeSpan.FromDays(30);

        public static long GetDefaultSmartFilterId(DefaultSmartFiltersEnum type)
        {
            return DefaultSmartFilterIdBase - (int)type;
        }

        /// <summary>
        /// The query of a built-in filter; null for a filter that selects its images otherwise.
        /// </summary>
        public static DBImageSelectWrapper CreateSelectQuery(DefaultSmartFiltersEnum type)
        {
            Func<IDBUserImgAttribWrapper, bool> condition = type switch
            {
                DefaultSmartFiltersEnum.AllPhotos => x => true,
                DefaultSmartFiltersEnum.Trash => x => x.Trash,
                DefaultSmartFiltersEnum.Picked => x => x.Marker == (int)ImageFlagType.Flagged,
                DefaultSmartFiltersEnum.Rejected => x => x.Marker == (int)ImageFlagType.Rejected,
                DefaultSmartFiltersEnum.Unflagged => x => x.Marker == (int)ImageFlagType.Unmarked,
                DefaultSmartFiltersEnum.Rated => x => x.Rating > 0,
                DefaultSmartFiltersEnum.RecentEdits => x => x.EditDate > DateTimeOffset.UtcNow.Subtract(RecentPeriod).ToUnixTimeSeconds(),
                DefaultSmartFiltersEnum.LostEdits => x => x.IsLost && x.EditDate > 0,
                _ => null
            };
            if (type == DefaultSmartFiltersEnum.RecentAdded)
            {
                return new DBImageSelectWrapper(x => x.ImportDate > DateTimeOffset.UtcNow.Subtract(RecentPeriod).ToUnixTimeSeconds());
            }
            return condition == null ? null : new DBImageSelectWrapper(x => condition(x.UserAttributes));
        }
    }
}
