/*
 * Declares the templates view used by the rest of the app. It offers asynchronous initialization
 * and lookups by group (favorites, user, legacy, purchased, membership, recent) or by guid.
 * Boolean checks tell whether a group has entries, and an event fires when a user template is
 * created.
 */
using System.IO.Abstractions;

using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates.UserTemplates;

public interface ITemplatesProvider
{
    string TemplateCollectionsFolderPath { get; }

    /// <summary>
    /// Handlers receive the model of the newly created user template.
    /// </summary>
    event Action<INewTemplateModel> UserTemplateCreated;

    Task InitAsync();

    IEnumerable<INewTemplateCategoryModel> GetAllCategories();

    IReadOnlyCollection<INewTemplateModel> GetFavoriteTemplates();

    IReadOnlyCollection<INewTemplateModel> GetUserTemplates();

    IReadOnlyCollection<INewTemplateModel> GetLegacyTemplates();

    bool GetIsAnyFavoriteTemplates();

    bool GetIsAnyXMembershipTemplates();

    bool GetIsAnyUserTemplates();

    bool GetIsAnyLegacyTemplates();

    INewTemplateModel GetTemplateByGuid(string guid);

    INewTemplateCollectionModel GetCollectionByGuid(string guid);

    INewTemplateCollectionModel GetCollectionByTemplate(INewTemplateModel model);

    IEnumerable<INewTemplateCollectionModel> GetPurchasedCollections();

    IEnumerable<INewTemplateCollectionModel> GetXMembershipCollections();

    IEnumerable<INewTemplateCollectionModel> GetRecentCollections();

    INewTemplateCategoryModel GetPurchasedCategory();

    INewTemplateCategoryModel GetMarketplaceCategory();

    /// <summary>
    /// Builds a user template model asynchronously from the given directory.
    /// </summary>
    Task<INewTemplateModel> CreateUserTemplateModel(IDirectoryInfo directoryInfo);

    Task ReloadXMembershipAsync();

    IReadOnlyCollection<INewTemplateCollectionModel> GetFavoriteTemplateCollections();
}
