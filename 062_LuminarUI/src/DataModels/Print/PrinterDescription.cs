/*
 * Immutable printer record; null name and driver become empty strings, and a null or blank display
 * name falls back to the name.
 */
namespace Luminar.UI.DataModels.Print;

public class PrinterDescription
{
    public string Name { get; }
    public string DisplayName { get; }
    public string DriverName { get; }
    public bool IsDefault { get; }

    public PrinterDescription(string name, string displayName, string driverName, bool isDefault)
    {
        Name = name ?? string.Empty;
        DisplayName = string.IsNullOrWhiteSpace(displayName) ? Name : displayName;
        DriverName = driverName ?? string.Empty;
        IsDefault = isDefault;
    }
}
