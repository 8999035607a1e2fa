/*
 * Looks up help descriptions (hint, link and video) for filters, extensions and filter groups.
 * Filter and extension lookups turn the enum into its member name and search a dictionary that the
 * deserializer loads on first use. The hint is translated and the video name becomes a full path
 * in the videos folder before the entry is returned. Group descriptions are built in code and
 * cover only Favorites. Any key with no entry yields null.
 */
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Luminar5.Core.Effects.EffectsDescription;
using System.Collections.Generic;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Filters;
using Common.Localizer.Helpers;

namespace Luminar5.Core.Effects.EffectsDescription.DataModels
{
    using Common.Infrastructure.ApplicationEnvironment;
    using System.IO;

    public class DescriptionInfoProvider : IDescriptionInfoProvider
    {
        private readonly IToolDescriptionDeserializer _toolDescriptionDeserializer;
        private readonly IPathsProvider _pathsProvider;
        private readonly IOnlineUrls _onlineUrls;
        private readonly IApplicationInfo _applicationInfo;

        /// <summary>
        /// Loaded lazily by GetDescriptionInfoByKey. It stays null until the first lookup, and also
        /// after a load that returns null, so the load is tried again on the next lookup.
        /// </summary>
        private Dictionary<string, DescriptionInfo> _descriptions;

        public DescriptionInfoProvider(
            IToolDescriptionDeserializer toolDescriptionDeserializer,
            IPathsProvider pathsProvider,
            IOnlineUrls onlineUrls,
            IApplicationInfo applicationInfo)
        {
            _toolDescriptionDeserializer = toolDescriptionDeserializer;
            _pathsProvider = pathsProvider;
            _onlineUrls = onlineUrls;
            _applicationInfo = applicationInfo;
        }

        public IDescriptionInfo GetDescriptionInfo(FilterType filterType) =>
            GetDescriptionInfoByKey(filterType.GetMember());

        public IDescriptionInfo GetDescriptionInfo(ExtensionType extensionType) =>
            GetDescriptionInfoByKey(extensionType.GetMember());

        public IDescriptionInfo GetDescriptionInfo(string filterGroupType)
        {
            DescriptionInfo descriptionInfo = null;
            // Only "Favorites" has a group description; any other group name returns null.
            if (filterGroupType == "Favorites")
            {
                descriptionInfo = new DescriptionInfo
                {
                    Hint = "Right-click a tool to add it to Favorites. Drag to reorder the list as you like and keep your top tools handy.".Translate(),
                    Link = _applicationInfo.IsChineseVersion ? string.Empty : _onlineUrls.FavoritesInfoUrl,
                    VideoName = System.IO.Path.Combine(_pathsProvider.GetDescriptionVideosFolderPath(), "favorites tools.mp4"),
                };
            }
            
            return descriptionInfo;
        }

        private IDescriptionInfo GetDescriptionInfoByKey(string key)
        {
            if(_descriptions == null)
            {
                _descriptions = _toolDescriptionDeserializer.GetDescriptionsInfoJson();
            }

            // Description translation
            if(_descriptions != null &&_descriptions.TryGetValue(key, out var info))
            {
                // The translated hint and the full video path are written onto the cached entry
                // itself, which is then returned.
                info.Hint = info.Hint.Translate();
                // An entry without a video keeps its empty or null name instead of becoming the
                // bare folder path.
                if(!info.VideoName.IsNullOrEmpty())
                {
                    info.VideoName = Path.Combine(_pathsProvider.GetDescriptionVideosFolderPath(), info.VideoName);
                }
                return info;
            }

            return null;
        }
    }
}
