/*
 * Reads template configuration JSON with Newtonsoft. GetCategoriesConfig deserializes the file it
 * is given. GetCollectionConfigAsync looks for "config.json" in the given directory, deserializes
 * it and stamps it with that file's creation time. A missing directory or file gives null. Errors
 * on the directory path are logged and turned into null, while the file overload lets read and
 * parse errors reach the caller of GetCategoriesConfig.
 */
using System;
using System.IO.Abstractions;
using System.Threading.Tasks;
using Common.Files.FileSystem;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels.Base;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels.CategoriesConfig;
using Newtonsoft.Json;

namespace Luminar5.Core.Templates.Deserializing.Configs
{
    public class TemplateConfigDeserializer : ITemplateConfigDeserializer
    {
        private const string ConfigFileName = "config.json";

        public async Task<ICategoriesRootConfig> GetCategoriesConfig(IFileInfo categoriesConfigFile)
        {
            // Can return null when the file does not exist, even though the declared type is not
            // nullable.
            return await GetConfigAsync<CategoriesRootConfig>(categoriesConfigFile).FreeContext();
        }

        public async Task<ICollectionConfig> GetCollectionConfigAsync(IDirectoryInfo directoryInfo)
        {
            return await GetConfigAsync<TemplateCollectionConfig>(directoryInfo).FreeContext();
        }

        /// <summary>
        /// Handles a null directory, a missing directory and a missing config.json by returning
        /// null without logging.
        /// </summary>
        private static async Task<T?> GetConfigAsync<T>(IDirectoryInfo directoryInfo) where T : BaseConfig, new()
        {
            try
            {
                if (directoryInfo != null && directoryInfo.Exists)
                {
                    var file = directoryInfo.GetFile(ConfigFileName);
                    if (file != null && file.Exists)
                    {
                        var result = await GetConfigAsync<T>(file).FreeContext();
                        // An empty file, or one holding only "null", deserializes to null. The
                        // assignment then throws, and the catch below logs it and returns null.
                        result.FileCreationTime = file.CreationTime;
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Could not get config.json from {directoryInfo?.FullName ?? "(null)."}", ex);
            }

            return default(T?);
        }

        /// <summary>
        /// Only needs class, not BaseConfig, because CategoriesRootConfig does not derive from
        /// BaseConfig.
        /// </summary>
        private static async Task<T?> GetConfigAsync<T>(IFileInfo fileInfo) where T : class, new()
        {
            if (!fileInfo.Exists)
            {
                return default(T?);
            }

            return JsonConvert.DeserializeObject<T>(await fileInfo.ReadAllTextAsync().FreeContext());
        }
    }
}
