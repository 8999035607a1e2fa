using System.IO.Abstractions;

namespace Common.PresetsList.Models.Interfaces
{
    /// <summary>
    /// Makes the preset models of templates' folders.
    /// </summary>
    public interface INewPresetItemModelFactory
    {
        INewPresetItemModel CreatePresetItem(string name, string uuid, IDirectoryInfo directoryInfo);

        INewPresetItemModel CreateAiAssistantPresetItem(string name, string uuid, IDirectoryInfo directoryInfo);

        /// <summary>
        /// A preset that lives only until it is saved or dropped.
        /// </summary>
        INewPresetItemModel CreateTemporaryPreset(string name, IDirectoryInfo directoryInfo);
    }
}
