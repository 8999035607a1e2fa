using Common.Infrastructure.Enums;
using Common.Infrastructure.Enums.Plugin;

namespace Common.Infrastructure.Interfaces.Filters
{
    /// <summary>
    /// Gives the description of a tool, or of a group of tools; null where there is none.
    /// </summary>
    public interface IDescriptionInfoProvider
    {
        IDescriptionInfo GetDescriptionInfo(FilterType filterType);

        IDescriptionInfo GetDescriptionInfo(ExtensionType extensionType);

        IDescriptionInfo GetDescriptionInfo(string filterGroupType);
    }
}
