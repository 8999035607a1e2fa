/*
 * Immutable pair of a colour profile's display name and its file path.
 */
namespace Luminar.UI.DataModels.Print;

public class IccProfileDescription
{
    public string Name { get; }
    public string FilePath { get; }

    public IccProfileDescription(string name, string filePath)
    {
        Name = name;
        FilePath = filePath;
    }
}
