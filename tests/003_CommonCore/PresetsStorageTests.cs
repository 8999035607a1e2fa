/*
 * Tests how PresetsStorage imports a preset pack, which is a zip of look plists, as a new preset
 * group. The tests write packs with the program's preset serializer, pass them to AddNewGroup, and
 * read the group back by the id it returns. Groups keeps the group list in memory for the storage,
 * and its lookups go by exact name.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Common.Core.DataModels;
using Common.Core.DTO;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Models.Presets;
using Common.Core.Services;
using Common.Infrastructure.Enums;
using PListNet;
using Xunit;

namespace Tests.CommonCore
{
    public class PresetsStorageTests
    {
        /// <summary>
        /// The program's groups, as the program hands them in.
        /// </summary>
        private sealed class Groups : IGroupPresetNamesCollection
        {
            private readonly List<GroupPreset> _groups = new List<GroupPreset>();

            public IEnumerable<KeyValuePair<int, string>> GetMainDirectoryNames() => Enumerable.Empty<KeyValuePair<int, string>>();

            public int Add(string name, bool isStandartPreset, bool isHidden, bool isCanDelete, string pathToImage, string pathToPresetsGroup)
            {
                // A name already taken gives -1 and leaves the list unchanged.
                if (GetGroup(name) != null)
                {
                    return -1;
                }

                // Ids start at 10 and grow with the list, so the first group is 10 and the second
                // is 11.
                _groups.Add(new GroupPreset(10 + _groups.Count, name, isStandartPreset, isHidden, isCanDelete, pathToImage, pathToPresetsGroup));
                return _groups.Last().Id;
            }

            public void Remove(GroupPreset group) => _groups.Remove(group);

            public GroupPreset GetGroup(string name) => _groups.FirstOrDefault(group => group.Name == name);

            public IEnumerable<GroupPreset> GetAllGroupPresets() => _groups;

            public string GetGroupDisplayName(string name) => name;
        }

        /// <summary>
        /// One Curves filter with two effects, where only Strength differs from its default. The
        /// test later finds just that one effect on the loaded look.
        /// </summary>
        private static FiltersGroupDTO CurvesPreset(double strength) => new FiltersGroupDTO
        {
            GroupIdentifier = "User",
            Filters = new List<IFilterDTO>
            {
                new FilterDTO(Filters.Curves, "Curves", 7, 0, false, 0)
                {
                    Effects = new List<IEffectDTO>
                    {
                        new EffectDTO { EffectName = "MIPLCurvesEffect", ParamName = "Strength", Name = "Strength", Value = strength, Default = 0 },
                        new EffectDTO { EffectName = "MIPLCurvesEffect", ParamName = "Unchanged", Name = "Unchanged", Value = 1, Default = 1 }
                    }
                }
            }
        };

        private static PresetsStorage CreateStorage()
        {
            CoreTestEnvironment.Ensure();
            return new PresetsStorage(new NumberGeneratorService(), new Groups(), CoreTestEnvironment.Paths);
        }

        /// <summary>
        /// A preset pack: a zip of look files as the program writes them.
        /// </summary>
        private static string WritePack(string name, params (string File, FiltersGroupDTO Preset)[] looks)
        {
            // The pack goes in the shared test root with the .mplumpack extension. The random part
            // of the name keeps packs from different tests apart.
            var pack = Path.Combine(CoreTestEnvironment.Root, name + ".mplumpack");
            using var archive = ZipFile.Open(pack, ZipArchiveMode.Create);
            foreach (var (file, preset) in looks)
            {
                using var entry = archive.CreateEntry(file).Open();
                // Each look is written as an XML plist straight into its zip entry under the given
                // file name, so a pack can also hold entries that are not looks.
                PList.Save(new SerializePreset(preset, 3, CoreTestEnvironment.Root).Serialize(), entry, PListFormat.Xml);
            }

            return pack;
        }

        [Fact]
        public void AddNewGroup_UnpacksAPresetPack_AndLoadsItsLooks()
        {
            var storage = CreateStorage();
            var preset = CurvesPreset(0.4);
            preset.Uuid = "look-uuid";
            // Only the .lmp entry becomes a look, named after its file without the extension.
            // notes.txt has the same content format but is not loaded.
            var pack = WritePack("Pack" + Path.GetRandomFileName().Replace(".", ""), ("Warm.lmp", preset), ("notes.txt", CurvesPreset(0.1)));

            var groupId = storage.AddNewGroup(pack);
            var look = Assert.Single(storage.GetPresetsGroup(groupId));

            Assert.Equal("Warm", look.Name);
            Assert.Equal("look-uuid", look.Uuid);
            var filter = Assert.Single(look.Filters);
            Assert.Equal(Filters.Curves, filter.FilterType);
            var effect = Assert.Single(filter.Effects);
            Assert.Equal(("MIPLCurvesEffect", "Strength"), (effect.EffectName, effect.ParamName));
            Assert.Equal(0.4, effect.Value, 5);
            // Reading the look's own file again gives the same uuid, whatever display name is
            // passed.
            Assert.Equal("look-uuid", storage.GetPresetFromFile(look.PresetFilePath, "Again", groupId).Uuid);
        }

        [Fact]
        public void AddNewGroup_RefusesOtherFiles_AndGivesTheExistingGroupForAPackAddedAgain()
        {
            var storage = CreateStorage();
            var pack = WritePack("Again" + Path.GetRandomFileName().Replace(".", ""), ("Cool.lmp", CurvesPreset(0.2)));
            // A copy of the same pack with a .zip extension is refused with -1, as is a path to a
            // file that does not exist.
            var other = Path.ChangeExtension(pack, ".zip");
            File.Copy(pack, other);

            var groupId = storage.AddNewGroup(pack);

            // Adding the same pack again gives back the first group's id instead of making a new
            // group.
            Assert.Equal(groupId, storage.AddNewGroup(pack));
            Assert.Equal(-1, storage.AddNewGroup(other));
            Assert.Equal(-1, storage.AddNewGroup(Path.Combine(CoreTestEnvironment.Root, "missing.mplumpack")));
        }
    }
}
