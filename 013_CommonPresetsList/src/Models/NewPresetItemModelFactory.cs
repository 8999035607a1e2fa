/*
 * Builds NewPresetItemModel instances that all share one composer storage and one file search
 * pattern built from the app's preset extension. Regular and AI-assistant items are built
 * identically; only temporary items get no uuid and the temporary flag.
 */
using System.IO.Abstractions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.PresetsList.Models.Interfaces;

namespace Common.PresetsList.Models
{
    /// <summary>
    /// Makes the preset items of templates' folders; each applies its preset to the open image
    /// through the current image composer.
    /// </summary>
    public class NewPresetItemModelFactory : INewPresetItemModelFactory
    {
        private readonly IImageComposerStorage _composerStorage;
        private readonly string _presetPattern;

        public NewPresetItemModelFactory(IImageComposerStorage composerStorage, IAppSettings appSettings)
        {
            _composerStorage = composerStorage;
            // With an extension of ".ext" the pattern is "*.ext", matched in the folder and all
            // its subfolders.
            _presetPattern = "*" + appSettings.PresetExtensionWithDot;
        }

        public INewPresetItemModel CreatePresetItem(string name, string uuid, IDirectoryInfo directoryInfo)
        {
            return new NewPresetItemModel(name, uuid, directoryInfo, _presetPattern, _composerStorage, false);
        }

        public INewPresetItemModel CreateAiAssistantPresetItem(string name, string uuid, IDirectoryInfo directoryInfo)
        {
            return new NewPresetItemModel(name, uuid, directoryInfo, _presetPattern, _composerStorage, false);
        }

        public INewPresetItemModel CreateTemporaryPreset(string name, IDirectoryInfo directoryInfo)
        {
            // The null uuid makes each temporary item generate its own new GUID.
            return new NewPresetItemModel(name, null, directoryInfo, _presetPattern, _composerStorage, true);
        }
    }
}
