/*
 * Describes one signature image tile with a fixed name, path and category, and a preview image
 * that notifies bindings when it is replaced.
 */
using System;
using System.Windows.Media;

namespace Luminar.UI.ViewModels.Dialogs.Export.ExportModules;

public class SignatureImageViewModel : SignatureTileViewModel
{
    private ImageSource _preview;

    public string Name { get; }

    public string Path { get; }

    public string Category { get; }

    public bool IsCustom { get; }

    public ImageSource Preview
    {
        get => _preview;
        set => SetProperty(ref _preview, value);
    }

    public SignatureImageViewModel(string name, string path = null, string category = null)
    {
        Name = name;
        Path = path;
        Category = category;
        // Only the exact, case-sensitive category "Custom" marks the tile as custom; a null
        // category gives false.
        IsCustom = String.Equals(category, "Custom", StringComparison.Ordinal);
    }
}
