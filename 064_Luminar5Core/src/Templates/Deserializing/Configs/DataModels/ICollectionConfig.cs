/*
 * One template collection's config: the shared fields plus a long description, template list,
 * promo flag and purchase link. FileCreationTime is its only settable member.
 */
using Luminar5.Core.Templates.Deserializing.Configs.DataModels.Base;

namespace Luminar5.Core.Templates.Deserializing.Configs.DataModels;

public interface ICollectionConfig : IConfig
{
    string LongDescription { get; }

    DateTime FileCreationTime { get; set; }

    IReadOnlyList<string> Templates { get; }

    bool IsPromoVersion { get; }

    string PurchaseLink { get; }
}
