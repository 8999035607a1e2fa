/*
 * Shared base for formats with sharpening and colour-space options. It holds the option lists for
 * binding and the selected values, which notify on change through SetProperty. Apply and Restore
 * copy the selections to and from export parameters.
 */
using Common.Files.Export;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.DataModels.Export.Enums;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Luminar.UI.ViewModels.Dialogs.Export.ExportFormats;

public abstract class StandardImageFormatBase : ExportFormatBase
{
    public ObservableCollection<KeyValuePair<SharpenTypes, string>> SharpenTypes { get; }

    private SharpenTypes _selectedSharpenType;

    public ObservableCollection<KeyValuePair<ColorSpaces, string>> ColorSpaces { get; }
    private ColorSpaces _selectedColorSpace;

    /// <summary>
    /// The option lists are filled here, before the body of any derived constructor runs.
    /// </summary>
    protected StandardImageFormatBase()
    {
        SharpenTypes = DataModelsToObservables.GetSharpenTypes();
        ColorSpaces = DataModelsToObservables.GetColorSpaces();
    }

    public SharpenTypes SelectedSharpenType
    {
        get => _selectedSharpenType;
        set => SetProperty(ref _selectedSharpenType, value);
    }

    public ColorSpaces SelectedColorSpace
    {
        get => _selectedColorSpace;
        set => SetProperty(ref _selectedColorSpace, value);
    }

    public override void Apply(ExportParameters p)
    {
        p.SharpenType = SelectedSharpenType;
        p.ColorSpace = SelectedColorSpace;
    }

    /// <summary>
    /// Expects non-null parameters; the overriding Restore methods that call this return early on
    /// null first.
    /// </summary>
    public override void Restore(ExportParameters parameters)
    {
        SelectedSharpenType = parameters.SharpenType;
        SelectedColorSpace = parameters.ColorSpace;
    }
}
