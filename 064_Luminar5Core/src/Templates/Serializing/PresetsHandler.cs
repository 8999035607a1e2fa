using System;
using System.IO.Abstractions;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Logics.Loggers;
using Newtonsoft.Json.Linq;

namespace Luminar5.Core.Templates.Serializing;

/// <summary>
/// Renames a template's preset: the name is the "name" field of the preset file, which the
/// templates deserializer reads back as the template's name.
/// </summary>
internal class PresetsHandler : IPresetsHandler
{
	private readonly IFileSystem _fileSystemApi;

	public PresetsHandler(IFileSystem fileSystemApi)
	{
		_fileSystemApi = fileSystemApi;
	}

	/// <summary>
	/// False when the preset file is missing or cannot be read or written; the file is left as it
	/// was.
	/// </summary>
	public bool RenamePreset(PresetSettings presetSettings, string name)
	{
		string path = presetSettings?.Path;
		if (string.IsNullOrEmpty(path) || !_fileSystemApi.File.Exists(path))
			return false;

		try
		{
			var preset = JObject.Parse(_fileSystemApi.File.ReadAllText(path));
			preset["name"] = name;
			_fileSystemApi.File.WriteAllText(path, preset.ToString());
			return true;
		}
		catch (Exception ex)
		{
			Log.Warning($"Cannot rename the preset at path: {path}.", ex);
			return false;
		}
	}
}
