// Stand-in for the engine wrapper's preset writer (part of the image engine's wrapper, not rebuilt):
// it writes the edits the composer keeps as a preset file, in its own folder under the folder it is
// given, and reports the preset written; of a preset applied it keeps the uuid its file names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Primitives;

namespace MiplWrapper
{
    public sealed partial class MiplComposer
    {
        // The names under which the program reads a template: a folder "<uuid>.lmpt" holding "preset.lmp".
        private const string TemplateFolderExtension = ".lmpt";
        private const string PresetFileName = "preset.lmp";

        // The uuid of each preset applied, read from its file, which the preset info gives back
        // with the preset of the state restored.
        private readonly Dictionary<PresetSettings, string> _presetUuids = new();

        private void KeepPresetUuid(PresetSettings settings)
        {
            if (!File.Exists(settings.Path))
            {
                return;
            }

            using JsonDocument preset = JsonDocument.Parse(File.ReadAllText(settings.Path));
            if (preset.RootElement.TryGetProperty("uuid", out JsonElement uuid))
            {
                _presetUuids[settings] = uuid.GetString();
            }
        }

        /// <summary>
        /// Writes the preset (its name and uuid, and each layer's edits with their effect values) and
        /// raises PresetCreated with the new template folder's name.
        /// </summary>
        public override void CreatePreset(SavePresetSettings settings)
        {
            string uuid = Guid.NewGuid().ToString();
            string folder = uuid + TemplateFolderExtension;
            var preset = new
            {
                name = settings.Name,
                uuid,
                layers = _layers.Select(layer => new
                {
                    edits = layer.GetEdits().OfType<MiplEdit>().Select(edit => new
                    {
                        tool = edit.Name,
                        effects = edit.Effects.ToDictionary(effect => effect.Key,
                            effect => effect.Value.ToDictionary(parameter => parameter.Key, parameter => parameter.Value.GetValue()))
                    })
                })
            };
            string directory = Directory.CreateDirectory(Path.Combine(settings.FolderPath, folder)).FullName;
            File.WriteAllText(Path.Combine(directory, PresetFileName), JsonSerializer.Serialize(preset));
            Answer(() => RaisePresetCreated(new PresetInfo(settings.Name, uuid, folder, 1)));
        }
    }
}
