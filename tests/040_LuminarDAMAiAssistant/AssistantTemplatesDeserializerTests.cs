/*
 * Checks that AssistantTemplatesDeserializer turns a preset's JSON into a template folder under a
 * given save folder. The deserializer writes the JSON as a preset file in an initial folder. It
 * then passes that folder and a new folder ending in the template extension to the factory's
 * AdjustPresetToInternalReference. Only if that succeeds does it create the template from the
 * JSON's name and uuid. Either way, the temporary preset file is deleted afterwards. A fake
 * factory records every call so the tests can read back the paths and content, and Dispose removes
 * the save folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Threading.Tasks;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces;
using Luminar.DAM.AiAssistant.Templates;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Moq;
using Xunit;

namespace Tests.AiAssistant
{
    /// <summary>
    /// A preset in the assistant's answer becomes a template in a folder of its own, under the
    /// assistant's presets folder.
    /// </summary>
    public class AssistantTemplatesDeserializerTests : IDisposable
    {
        /// <summary>
        /// Minimal answer JSON: its name and uuid must reach the created template, and its exact
        /// text must reach the factory unchanged.
        /// </summary>
        private const string Json = "{\"name\":\"Warm light\",\"uuid\":\"a1\",\"effects\":[]}";
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own save folder and no files
        /// are shared between runs.
        /// </summary>
        private readonly string _saveDir = Path.Combine(Path.GetTempPath(), "assistant-" + Guid.NewGuid().ToString("N"));
        private readonly FakeTemplateFactory _factory = new FakeTemplateFactory();
        private readonly AssistantTemplatesDeserializer _deserializer;

        public AssistantTemplatesDeserializerTests()
        {
            // The fake factory reads the preset under the DefaultPresetName given here, and the
            // template folder takes TemplateExtension.
            var settings = Mock.Of<IAppSettings>(s => s.TemplateExtension == ".tpl"
                && s.PresetExtensionWithDot == ".lmp" && s.DefaultPresetName == "preset.lmp");
            // A real FileSystem is used so the folders and files the deserializer creates can be
            // checked on disk.
            _deserializer = new AssistantTemplatesDeserializer(new FileSystem(), settings, null, _factory);
        }

        public void Dispose()
        {
            if (Directory.Exists(_saveDir))
            {
                Directory.Delete(_saveDir, true);
            }
        }

        [Fact]
        public async Task PresetBecomesTemplateNamedByTheAnswerInItsOwnFolder()
        {
            await _deserializer.DeserializePresetDataAsync(Json, _saveDir, "/photos/a.jpg");

            var (initialDir, adjustedDir, imageId, content) = Assert.Single(_factory.Adjusted);
            Assert.Equal(Json, content);
            Assert.Equal("/photos/a.jpg", imageId);
            // The template folder is a direct child of the save folder, and its name ends with the
            // .tpl extension from the settings.
            Assert.Equal(_saveDir, Path.GetDirectoryName(adjustedDir));
            Assert.EndsWith(".tpl", adjustedDir);
            Assert.True(Directory.Exists(adjustedDir));

            var (name, uuid, folder, order) = Assert.Single(_factory.Created);
            // The folder passed to CreateAiAssistantTemplate is the adjusted folder, not the
            // initial one, and the order is -1.
            Assert.Equal(("Warm light", "a1", adjustedDir, -1), (name, uuid, folder, order));
            // The temporary copy of the preset is gone.
            Assert.False(File.Exists(Path.Combine(initialDir, "preset.lmp")));
        }

        [Fact]
        public async Task PresetThatCannotBeAdjustedGivesNoTemplate()
        {
            // Makes the adjust step report failure, which must stop template creation.
            _factory.AdjustResult = false;

            var template = await _deserializer.DeserializePresetDataAsync(Json, _saveDir, "/photos/a.jpg");

            Assert.Null(template);
            Assert.Empty(_factory.Created);
            // Even on failure, the factory was called once and the temporary preset file has still
            // been removed.
            Assert.False(File.Exists(Path.Combine(Assert.Single(_factory.Adjusted).Initial, "preset.lmp")));
        }

        private class FakeTemplateFactory : INewTemplateModelFactory
        {
            public bool AdjustResult { get; set; } = true;

            public List<(string Initial, string Adjusted, string ImageId, string Content)> Adjusted { get; } = new();

            public List<(string Name, string Uuid, string Folder, int Order)> Created { get; } = new();

            public bool AdjustPresetToInternalReference(string initialPresetFile, string adjustedPresetFile, string imageId)
            {
                // The preset text is read while the call runs, because the deserializer deletes
                // that file after the call returns.
                Adjusted.Add((initialPresetFile, adjustedPresetFile, imageId,
                    File.ReadAllText(Path.Combine(initialPresetFile, "preset.lmp"))));
                return AdjustResult;
            }

            public INewTemplateModel CreateAiAssistantTemplate(string name, string uuid, IDirectoryInfo directoryInfo, int order)
            {
                Created.Add((name, uuid, directoryInfo.FullName, order));
                // Returns null, because the tests check only the recorded arguments and not the
                // returned template.
                return null;
            }

            public INewTemplateModel CreateTemplate(string name, string uuid, LazyImageControl image, IDirectoryInfo directoryInfo, int order) => null;

            INewTemplateModel INewTemplateModelFactory.CreateTemporaryTemplate() => null;
        }
    }
}
