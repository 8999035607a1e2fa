/*
 * Turns preset JSON from the assistant into a template model stored on disk. The JSON is written
 * to a temp folder, and the template factory then adjusts it into a new folder under the caller's
 * directory, tied to the given image path. The same JSON is also parsed on its own to get the name
 * and Uuid that build the model. Any failure is logged as a warning and returns null, and the temp
 * preset file is removed afterwards in every case.
 */
using System.IO.Abstractions;
using Common.Files.Helpers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Loggers;
using Luminar5.Core.Templates.Deserializing;
using Luminar5.Core.Templates.Deserializing.ResourceImages;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Newtonsoft.Json;
using Unity;

namespace Luminar.DAM.AiAssistant.Templates;

public class AssistantTemplatesDeserializer
{
    private readonly IFileSystem _fileSystemApi;
    private readonly ITemplateResourceImagesProvider _imagesProvider;
    private readonly INewTemplateModelFactory _templateFactory;
    private readonly string _templateExtension;
    private readonly string _presetPattern;
    private readonly string _presetName;

    [InjectionConstructor]
    public AssistantTemplatesDeserializer(IFileSystem fileSystemApi,
        IAppSettings appSettings,
        ITemplateResourceImagesProvider imagesProvider,
        INewTemplateModelFactory templateFactory)
    {
        _fileSystemApi = fileSystemApi;
        _imagesProvider = imagesProvider;
        _templateFactory = templateFactory;
        var presetExtension = appSettings.PresetExtensionWithDot;
        _presetName = appSettings.DefaultPresetName;
        _presetPattern = "*" + presetExtension;
        _templateExtension = appSettings.TemplateExtension;
    }

    public async ValueTask<INewTemplateModel?> DeserializePresetDataAsync(string jsonData, string saveDirectoryPath, string imageFilePath)
    {
        INewTemplateModel? templateModel = null;
        string? tempPresetFilePath = null;

        try
        {
            // A new Guid plus the template extension names both the target folder and its temp
            // twin, so two calls never share a folder.
            var presetFolderName = $"{Guid.NewGuid()}{_templateExtension}";
            
            var presetDirectoryInfo = _fileSystemApi.Directory.CreateDirectory(Path.Combine(saveDirectoryPath, presetFolderName));

            var tempDirectoryPath = _fileSystemApi.Path.GetTempPath();
            
            var tempPresetDirectoryInfo = _fileSystemApi.Directory.CreateDirectory(Path.Combine(tempDirectoryPath, presetFolderName));
            // The JSON is written under the configured default preset file name inside the temp
            // folder, which is the folder handed to the factory as its source.
            tempPresetFilePath = Path.Combine(tempPresetDirectoryInfo.FullName, _presetName);
            
            // Save The PresetData TO File With UTF-8 No BOM 
            await _fileSystemApi.File.WriteAllTextAsync(tempPresetFilePath, jsonData);
            
            // A false result is not acted on at once. Parsing still runs, and then the warning
            // branch is taken.
            var success = _templateFactory.AdjustPresetToInternalReference(tempPresetDirectoryInfo.FullName, presetDirectoryInfo.FullName, imageFilePath);

            // Name and Uuid come from the raw input JSON, not from the adjusted file.
            var templateRootConfig = JsonConvert.DeserializeObject<TemplateRootConfig>(jsonData);
            if (templateRootConfig is not null && success)
            {
                templateModel =
                    CreateTemplateModel(templateRootConfig.Name, templateRootConfig.Uuid, presetDirectoryInfo);
            }
            else
                Log.Warning($"Cannot create preset. Template ID: {templateRootConfig?.Uuid}. Adjust Preset result: {success}.");
        }
        catch (Exception e)
        {
            // Exceptions from creating folders, writing, adjusting or parsing all end up here, and
            // the method returns null.
            Log.Warning("Cannot create preset file at path: " + saveDirectoryPath + ".", e);
        }
        finally
        {
            // Runs on success and on failure. Only the temp file is deleted, and errors from the
            // delete are swallowed so they cannot replace the result.
            if (tempPresetFilePath != null && _fileSystemApi.File.Exists(tempPresetFilePath))
            {
                try
                {
                    FileSystemHelper.DeleteFile(tempPresetFilePath);
                }
                catch
                {
                    //ignored
                }
            }
        }
        
        return templateModel;
    }

    private INewTemplateModel CreateTemplateModel(string name, string uuid, IDirectoryInfo directoryInfo) 
        => _templateFactory.CreateAiAssistantTemplate(name, uuid, directoryInfo, -1);
}
