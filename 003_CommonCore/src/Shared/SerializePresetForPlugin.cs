/*
 * Builds a property list of every preset group, each holding the presets whose group id matches
 * it, and writes it as XML into the application settings folder, replacing any earlier file.
 * Groups keep the order the collection returns them in, and presets keep the order of the given
 * sequence. A preset whose group id matches no group is left out.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.ApplicationEnvironment;
using PListNet;
using PListNet.Nodes;

namespace Common.Core.Shared
{
    /// <summary>
    /// Writes the standard looks and their groups to a file in the program's settings folder, where the host plugins read the looks the program offers.
    /// </summary>
    public class SerializePresetForPlugin
    {
        public const string FileName = "PluginPresets.plist";

        private readonly IPathsProvider _pathsProvider;

        public SerializePresetForPlugin(IPathsProvider pathsProvider)
        {
            _pathsProvider = pathsProvider;
        }

        public void Serialize(IEnumerable<IFiltersGroupDTO> presets, IGroupPresetNamesCollection groups)
        {
            var groupNodes = new ArrayNode();
            foreach (var group in groups.GetAllGroupPresets())
            {
                var presetNodes = new ArrayNode();
                // The preset sequence is filtered again for every group, so it is enumerated once
                // per group and should be a collection rather than a one-shot query.
                foreach (var preset in presets.Where(preset => preset.IdGroup == group.Id))
                {
                    // Null names, ids and paths become empty strings, so every preset entry always
                    // carries all three keys.
                    presetNodes.Add(new DictionaryNode
                    {
                        { "Name", new StringNode(preset.Name ?? string.Empty) },
                        { "uuid", new StringNode(preset.Uuid ?? string.Empty) },
                        { "Path", new StringNode(preset.PresetFilePath ?? string.Empty) }
                    });
                }

                groupNodes.Add(new DictionaryNode
                {
                    { "GroupName", new StringNode(group.Name ?? string.Empty) },
                    { "Presets", presetNodes }
                });
            }

            var folder = _pathsProvider.GetAppSettingsFolder();
            // Creates the folder when it is missing and does nothing when it exists, so the file
            // can be written on a first run.
            Directory.CreateDirectory(folder);
            using (var stream = File.Create(Path.Combine(folder, FileName)))
            {
                PList.Save(new DictionaryNode { { "Groups", groupNodes } }, stream, PListFormat.Xml);
            }
        }
    }
}
