/*
 * Builds the tutorial catalog by looking for a tutorial.json in each immediate subdirectory of a
 * folder. Each file is deserialized into a GuidedTutorialModel and stamped with its folder path
 * and its untranslated title. When the model names a localization folder that exists, its title,
 * description, chapter texts and step instruction texts are replaced by translations looked up in
 * that folder. A subdirectory whose file is missing, unreadable or unparsable is logged and
 * skipped, and the remaining subdirectories are still loaded.
 */
using Luminar.GuidedTutorial.Models;
using Common.Files.Helpers;
using Common.Infrastructure.Logics.Loggers;
using Common.Localizer.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Luminar.GuidedTutorial.Services;

/// <inheritdoc cref="IGuidedTutorialLoader"/>
public sealed class GuidedTutorialLoader : IGuidedTutorialLoader
{
    /// <summary>
    /// The file must sit directly inside each tutorial's subdirectory; nested folders are not
    /// searched.
    /// </summary>
    private const string TutorialFileName = "tutorial.json";

    /// <inheritdoc />
    public async Task<IReadOnlyList<GuidedTutorialModel>> LoadAsync(string directoryPath, CancellationToken cancellationToken = default)
    {
        var tutorials = new List<GuidedTutorialModel>();

        // A missing folder yields an empty list rather than an error.
        if (!DirectoryOperationsHelper.DirectoryExists(directoryPath))
        {
            return tutorials;
        }

        foreach (var subdirectory in DirectoryOperationsHelper.GetSubdirectories(directoryPath))
        {
            // Cancellation is checked before each subdirectory is processed, and this throw leaves
            // the method instead of being caught per tutorial.
            cancellationToken.ThrowIfCancellationRequested();

            var jsonPath = Path.Combine(subdirectory, TutorialFileName);

            if (FileOperationsHelper.IsFileExist(jsonPath))
            {
                try
                {
                    var json = await File.ReadAllTextAsync(jsonPath, cancellationToken).ConfigureAwait(false);
                    // A file containing the JSON literal null deserializes to null, so the
                    // assignment below throws and the catch logs the tutorial and skips it.
                    var model = JsonConvert.DeserializeObject<GuidedTutorialModel>(json);

                    model.DirectoryPath = subdirectory;
                    // OriginalName is captured before ApplyLocalization overwrites Title, so it
                    // keeps the title exactly as written in the JSON.
                    model.OriginalName = model.Title;

                    ApplyLocalization(model);

                    tutorials.Add(model);
                }
                catch (Exception exception)
                {
                    Log.Warning("Failed to load tutorial from " + jsonPath + ": " + exception.Message);
                }
            }
            else
            {
                Log.Warning("Tutorial JSON not found: " + jsonPath);
            }
        }

        return tutorials;
    }

    private static void ApplyLocalization(GuidedTutorialModel model)
    {
        // A null result means there is no usable localization folder, and the model keeps its JSON
        // text unchanged.
        var localizationFolderPath = ResolveLocalizationFolderPath(model);

        if (localizationFolderPath == null)
        {
            return;
        }

        model.Title = model.Title?.Translate(localizationFolderPath);
        model.Description = model.Description?.Translate(localizationFolderPath);

        // Null chapter or step collections are swapped for empty lists, so they are simply
        // skipped. Null texts stay null because of the ?. calls.
        foreach (var chapter in model.Chapters ?? new List<ChapterModel>())
        {
            chapter.Title = chapter.Title?.Translate(localizationFolderPath);
            chapter.Description = chapter.Description?.Translate(localizationFolderPath);

            foreach (var step in chapter.Steps ?? new List<StepModel>())
            {
                if (step.Instruction != null)
                {
                    step.Instruction.Title = step.Instruction.Title?.Translate(localizationFolderPath);
                    step.Instruction.Body = step.Instruction.Body?.Translate(localizationFolderPath);
                }
            }
        }
    }

    private static string ResolveLocalizationFolderPath(GuidedTutorialModel model)
    {
        if (model.Resources?.LocalizationsPath == null)
        {
            return null;
        }

        // Trailing slashes are trimmed before combining. Example: directory "C:\T\intro" with
        // LocalizationsPath "loc/" gives "C:\T\intro\loc".
        var localizationFolderPath = Path.Combine(model.DirectoryPath, model.Resources.LocalizationsPath.TrimEnd('/', '\\'));

        // A configured but absent folder is treated the same as no configuration.
        if (!DirectoryOperationsHelper.DirectoryExists(localizationFolderPath))
        {
            return null;
        }

        return localizationFolderPath;
    }
}
