namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Where a preset made from the current edits is saved, and its name.
/// </summary>
public class SavePresetSettings
{
    public SavePresetSettings(string folderPath, string name)
    {
        FolderPath = folderPath;
        Name = name;
    }

    public string FolderPath { get; }

    public string Name { get; }
}
