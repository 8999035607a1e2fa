/*
 * Classifies a template directory by checking whether its full path starts with one of several
 * known folder paths. The purchased, membership, legacy, user and AI assistant paths are read once
 * at construction from the paths provider. The Temporary path is resolved from a relative name.
 * Checks run in a fixed order and the first match wins, so a directory falls to Default only when
 * no known prefix matches.
 */
using System;
using System.IO.Abstractions;
using Common.Infrastructure.ApplicationEnvironment;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;

namespace Luminar5.Core.Templates.Providers
{
    public class TemplateTypeResolver : ITemplateTypeResolver
    {
        private readonly string _purchasedTemplatesFolderPath;
        private readonly string _xMembershipTemplatesFolderPath;
        private readonly string _legacyTemplatesFolderPath;
        private readonly string _usersTemplatesFolderPath;
        private readonly string _aiAssistantTemplatesFolderPath;
        private readonly string _temporaryTemplatesFolderPath;
        
        public TemplateTypeResolver(IPathsProvider pathsProvider, IFileSystem fileSystemApi)
        {
            _purchasedTemplatesFolderPath = pathsProvider.GetPurchasedTemplatesFolderPath();
            _xMembershipTemplatesFolderPath = pathsProvider.GetXMembershipTemplatesFolderPath();
            _legacyTemplatesFolderPath = pathsProvider.GetLegacyTemplatesFolderPath();
            _usersTemplatesFolderPath = pathsProvider.GetUserTemplatesFolderPath();
            _aiAssistantTemplatesFolderPath = pathsProvider.GetAIAssistantTemplatesFolderPath();
            // The relative name is resolved to a full path here, matching the directory that
            // NewTemplateModelFactory uses for the temporary template.
            _temporaryTemplatesFolderPath = fileSystemApi.DirectoryInfo.New(TemplateType.Temporary.ToString()).FullName;
        }

        public TemplateType GetTypeByDirectory(IDirectoryInfo directoryInfo)
        {
            var directoryPath = directoryInfo.FullName;
            
            TemplateType sortOrderType;
            
            // The order of these checks matters when folders nest. For example, if the user folder
            // lay inside the purchased folder, a user template would still be classified as
            // Purchased.
            if (ContainsPath(directoryPath, _purchasedTemplatesFolderPath))
            {
                sortOrderType = TemplateType.Purchased;
            }
            else if (ContainsPath(directoryPath, _xMembershipTemplatesFolderPath))
            {
                sortOrderType = TemplateType.XMembership;
            }
            else if (ContainsPath(directoryPath, _legacyTemplatesFolderPath))
            {
                sortOrderType = TemplateType.Legacy;
            }
            else if (ContainsPath(directoryPath, _usersTemplatesFolderPath))
            {
                sortOrderType = TemplateType.User;
            }
            else if (ContainsPath(directoryPath, _aiAssistantTemplatesFolderPath))
            {
                sortOrderType = TemplateType.AIAssistant;
            }
            else if (ContainsPath(directoryPath, _temporaryTemplatesFolderPath))
            {
                sortOrderType = TemplateType.Temporary;
            }
            else
            {
                sortOrderType = TemplateType.Default;
            }

            return sortOrderType;
        }

        private static bool ContainsPath(string fullPath, string partPath)
        {
            // Case-sensitive, culture-invariant prefix test with no directory-separator check. So
            // a prefix such as /t/Purchased also matches /t/PurchasedExtra.
            return fullPath.StartsWith(partPath, StringComparison.InvariantCulture);
        }
    }
}
