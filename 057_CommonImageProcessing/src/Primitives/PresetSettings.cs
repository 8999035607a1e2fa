namespace Common.ImageProcessing.Primitives;

/// <summary>
/// A preset to apply or check against the locked tools: its file, the folder that holds it and
/// the amount it is applied with (1 is full strength).
/// </summary>
public class PresetSettings
{
    public PresetSettings(string path, string directoryName, float amount)
    {
        Path = path;
        DirectoryName = directoryName;
        Amount = amount;
    }

    public string Path { get; }

    public string DirectoryName { get; }

    public float Amount { get; }
}
