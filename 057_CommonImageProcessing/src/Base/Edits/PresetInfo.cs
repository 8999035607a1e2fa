/*
 * Immutable value holding a preset's name, uuid, folder and float amount, all set once by the
 * constructor without checks.
 */
namespace Common.ImageProcessing.Base.Edits;

public readonly struct PresetInfo
{
    public string Name { get; }

    public string Uuid { get; }

    public string Folder { get; }

    public float Amount { get; }

    public PresetInfo(string name, string uuid, string folder, float amount)
    {
        Name = name;
        Uuid = uuid;
        Folder = folder;
        Amount = amount;
    }
}
