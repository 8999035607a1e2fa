/*
 * Saves the current image's edits as a new user template in the user templates folder, whose path
 * is resolved once at construction. The requested name is made unique against the names of all
 * stored templates, and the current composer writes the preset. In the awaited path, the preset's
 * folder is then read back through the deserializer. The picture is written into that folder by
 * the resource images saver, and the template is registered if the storage lacks its guid.
 */
using System.IO;
using System.IO.Abstractions;
using Common.Core.Document;
using Common.Core.Presets;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Managers;
using Luminar.DAM.Core.Helpers;
using Luminar5.Core.Templates.Deserializing;
using Luminar5.Core.Templates.Deserializing.ResourceImages;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Storages;

namespace Luminar5.Core.Templates.Serializing;

internal class TemplateSaver : ITemplateSaver
{
	private readonly IPresetSaver _presetSaver;

	private readonly IFileSystem _fileSystemApi;

	private readonly ITemplateResourceImagesSaver _resourceImagesSaver;

	private readonly IAppSettings _appSettings;

	private readonly string _userTemplatesFolderPath;

	private readonly IDocumentStateReporter _documentStateReporter;

	private readonly INavigationManager _navigationManager;

	private readonly INewTemplateStorage _templateStorage;

	private readonly IImageComposerStorage _composerStorage;

	private readonly ITemplatesDeserializer _templatesDeserializer;

	public TemplateSaver(IPresetSaver presetSaver, IPathsProvider pathsProvider, IFileSystem fileSystemApi, ITemplateResourceImagesSaver resourceImagesSaver, IAppSettings appSettings, IDocumentStateReporter documentStateReporter, INavigationManager navigationManager, INewTemplateStorage templateStorage, IImageComposerStorage composerStorage, ITemplatesDeserializer templatesDeserializer)
	{
		_templatesDeserializer = templatesDeserializer;
		_presetSaver = presetSaver;
		_fileSystemApi = fileSystemApi;
		_resourceImagesSaver = resourceImagesSaver;
		_appSettings = appSettings;
		_documentStateReporter = documentStateReporter;
		_navigationManager = navigationManager;
		_templateStorage = templateStorage;
		_composerStorage = composerStorage;
		_userTemplatesFolderPath = pathsProvider.GetUserTemplatesFolderPath();
	}

	/// <summary>
	/// Computes a unique name, leaves brush mode and has the composer write the image's edits as a
	/// preset; the template read back from its folder takes the picture, which is saved beside it,
	/// and joins the stored templates. Null when no template could be read back.
	/// </summary>
	public async Task<INewTemplateModel?> SaveNewUserTemplateAsync(string name, LazyImageControl lazyImage)
	{
		string uniqueName = UniqueNamingHelper.GetUniqueName(name, GetTemplateNames());
		await _navigationManager.ExitBrushModeAsync().KeepContext();
		// Continuations run asynchronously so the code after the await does not run inline inside
		// the PresetCreated raise; TrySetResult ignores any later raise.
		var created = new TaskCompletionSource<PresetInfo>(TaskCreationOptions.RunContinuationsAsynchronously);
		Action<PresetInfo> onCreated = info => created.TrySetResult(info);
		// The handler is attached before CreatePreset so that a raise during that call is not
		// missed, and the finally block detaches it even when CreatePreset throws.
		_composerStorage.PresetCreated += onCreated;
		PresetInfo presetInfo;
		try
		{
			_composerStorage.CurrentImageComposer.CreatePreset(new SavePresetSettings(_userTemplatesFolderPath, uniqueName));
			presetInfo = await created.Task.KeepContext();
		}
		finally
		{
			_composerStorage.PresetCreated -= onCreated;
		}
		// The preset folder reported by the event is joined to the user templates folder and
		// parsed like any other user template.
		var template = await _templatesDeserializer.GetUserTemplateAsync(_fileSystemApi.DirectoryInfo.New(Path.Combine(_userTemplatesFolderPath, presetInfo.Folder)));
		if (template != null)
		{
			template.SetImage(lazyImage);
			await SaveTemplateAsync(template).KeepContext();
			// Registration happens only when the storage holds no template with this guid, so the
			// template is added once.
			if (_templateStorage.GetTemplateByGuid(template.Guid) == null)
			{
				template.AddUserPresetToStorage();
			}
		}
		return template;
	}

	/// <summary>
	/// Uses the same naming and preset creation but returns at once: ExitBrushModeAsync is not
	/// awaited, and the preset is neither read back nor given an image.
	/// </summary>
	public void SaveUserTemplate(string name)
	{
		string uniqueName = UniqueNamingHelper.GetUniqueName(name, GetTemplateNames());
		_navigationManager.ExitBrushModeAsync();
		_composerStorage.CurrentImageComposer.CreatePreset(new SavePresetSettings(_userTemplatesFolderPath, uniqueName));
	}

	/// <summary>
	/// Always returns true without inspecting the template.
	/// </summary>
	public bool CheckCanSaveTemplate(INewTemplateModel template)
	{
		return true;
	}

	/// <summary>
	/// Waits for the lazy image to load, then returns the saver's success flag for the template's
	/// own directory.
	/// </summary>
	private async Task<bool> SaveTemplateAsync(INewTemplateModel template)
	{
		IDirectoryInfo templateDir = template.Directory;
		IImageControl image = await template.LazyImage.GetAsync().KeepContext();
		return await _resourceImagesSaver.SaveTemplateImageAsync(image, templateDir).KeepContext();
	}

	/// <summary>
	/// For guid g the folder is g followed by the app's template extension; an existing folder
	/// raises IOException instead of being reused.
	/// </summary>
	private IDirectoryInfo CreateTemplateDirectory(string guid)
	{
		string templatePath = GetTemplatePath(guid, out var folderName);
		if (_fileSystemApi.Directory.Exists(templatePath))
		{
			throw new IOException("Directory with name " + folderName + " already exist");
		}
		return _fileSystemApi.Directory.CreateDirectory(templatePath);
	}

	private string GetTemplatePath(string guid, out string folderName)
	{
		folderName = GetTemplateFolderName(guid);
		return Path.Combine(_userTemplatesFolderPath, folderName);
	}

	private string GetTemplateFolderName(string guid)
	{
		return guid + _appSettings.TemplateExtension;
	}

	/// <summary>
	/// The names of every stored template, passed to UniqueNamingHelper.GetUniqueName as the names
	/// to avoid.
	/// </summary>
	private IEnumerable<string> GetTemplateNames()
	{
		return _templateStorage.GetAllTemplates().Select((INewTemplateModel x) => x.Name);
	}
}
