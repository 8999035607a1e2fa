/*
 * Merges purchased-template data into shared config files. A category is merged into the
 * categories JSON file, whose path is resolved once in the constructor. A package's category image
 * is moved into the purchased templates folder's config/Resources directory, and a package's
 * config/config.json is deserialized. AddOrUpdateCategoryAsync catches its own errors and returns
 * false, while GetPurchasedConfig has no catch, so its read and parse errors reach the caller.
 */
using System.IO.Abstractions;
using Common.Files.FileSystem;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Logics.Loggers;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels;
using Luminar5.Core.Templates.PurchasedTemplates.ConfigDeserializing;
using Newtonsoft.Json;
using CategoriesConfig = Luminar5.Core.Templates.Deserializing.Configs.DataModels.CategoriesConfig;

namespace Luminar5.Core.Templates.PurchasedTemplates;

public class ConfigsUpdater
{
	private const string ConfigDirName = "config";

	private const string ResourcesDirName = "Resources";

	private const string ConfigFileName = "config.json";

	private readonly IFileSystem _fileSystem;

	private readonly IDirectoryInfo _purchasedTemplatesDir;

	private readonly string _categoriesConfigFilePath;

	public ConfigsUpdater(IFileSystem fileSystem, IPathsProvider pathsProvider, IDirectoryInfo purchasedTemplatesDir)
	{
		_fileSystem = fileSystem;
		_purchasedTemplatesDir = purchasedTemplatesDir;
		_categoriesConfigFilePath = pathsProvider.GetCategoriesConfigFilePath();
	}

	/// <summary>
	/// Matches categories by identifier, ignoring case: for a match the incoming collections are
	/// appended to the existing category, otherwise the whole category is added, and the full file
	/// is rewritten indented. A missing file is not created; the method logs a warning and returns
	/// false.
	/// </summary>
	public async Task<bool> AddOrUpdateCategoryAsync(CategoriesConfig.CategoryConfig categoryConfig)
	{
		try
		{
			if (_fileSystem.File.Exists(_categoriesConfigFilePath))
			{
				// An empty file deserializes to null, so the lookup below throws and the catch
				// path returns false.
				CategoriesConfig.CategoriesRootConfig rootConfig = JsonConvert.DeserializeObject<CategoriesConfig.CategoriesRootConfig>(await _fileSystem.File.ReadAllTextAsync(_categoriesConfigFilePath).FreeContext());
				CategoriesConfig.CategoryConfig existingCategory = rootConfig.Categories.FirstOrDefault((CategoriesConfig.CategoryConfig x) => x.Identifier.Equals(categoryConfig.Identifier, StringComparison.OrdinalIgnoreCase));
				if (existingCategory != null)
				{
					existingCategory.Collections.AddRange(categoryConfig.Collections);
				}
				else
				{
					rootConfig.Categories.Add(categoryConfig);
				}
				string contents = JsonConvert.SerializeObject(rootConfig, Formatting.Indented);
				await _fileSystem.File.WriteAllTextAsync(_categoriesConfigFilePath, contents).FreeContext();
				return true;
			}
		}
		catch (Exception ex)
		{
			Log.Error(ex);
		}
		// Reached both when the categories file does not exist and after a caught exception.
		Log.Warning("LoadPurchasedTemplates. Could not add new category to " + _categoriesConfigFilePath);
		return false;
	}

	/// <summary>
	/// Returns false when the package has no config/Resources/&lt;guid&gt;.jpg, and true without
	/// moving when the destination GetFile returns a non-null entry; otherwise it returns the
	/// result of TryMoveTo.
	/// </summary>
	public bool AddNewImageResources(IDirectoryInfo directoryInfo, string guid)
	{
		IFileInfo file = directoryInfo.GetChildDir(ConfigDirName).GetChildDir(ResourcesDirName).GetFile(guid + ".jpg");
		if (file == null || !file.Exists)
		{
			Log.Warning("LoadPurchasedTemplates. Could not find resource image " + file?.FullName + " for category " + guid);
			return false;
		}
		// CreateSubdirectory makes config/Resources under the purchased templates folder when
		// missing, so the move has a destination.
		IDirectoryInfo resourcesDir = _purchasedTemplatesDir.CreateSubdirectory(ConfigDirName).CreateSubdirectory(ResourcesDirName);
		if (resourcesDir.GetFile(guid + ".jpg") != null)
		{
			Log.Info("LoadPurchasedTemplates. Image " + guid + ".jpg already exist in " + resourcesDir.FullName);
			return true;
		}
		bool isMoved = file.TryMoveTo(resourcesDir);
		if (!isMoved)
		{
			Log.Warning("LoadPurchasedTemplates. Could not add category " + guid + " image");
		}
		return isMoved;
	}

	/// <summary>
	/// Returns null when config/config.json is missing or holds no text.
	/// </summary>
	public async Task<PurchasedConfig?> GetPurchasedConfig(IDirectoryInfo directory)
	{
		PurchasedConfig purchasedConfig = null;
		IFileInfo file = directory.GetChildDir(ConfigDirName).GetFile(ConfigFileName);
		if (file != null && file.Exists)
		{
			string text = await file.ReadAllTextAsync().FreeContext();
			if (text.HasText())
			{
				purchasedConfig = JsonConvert.DeserializeObject<PurchasedConfig>(text);
			}
		}
		return purchasedConfig;
	}
}
