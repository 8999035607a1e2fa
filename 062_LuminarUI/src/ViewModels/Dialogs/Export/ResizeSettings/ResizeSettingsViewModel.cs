/*
 * Shared base for resize settings. It holds the output resolution and its unit, the constructor's
 * width and height, and a command that filters typed text to digits. Apply writes size, resolution
 * and unit; subclasses call it first and then overwrite width and height. Restore reads back only
 * resolution and unit, and IsValid accepts anything unless overridden.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Common.Files.Export;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.MVVM;
using Prism.Commands;

namespace Luminar.UI.ViewModels.Dialogs.Export.ResizeSettings;

public abstract class ResizeSettingsViewModel : ObservableItem
{
    private int _resolution = 72;
    private ResolutionUnits _selectedUnit = ResolutionUnits.PixelsPerInch;
    private DelegateCommand<TextCompositionEventArgs> _previewTextInputCommand;

    public ObservableCollection<KeyValuePair<ResolutionUnits, string>> ResolutionUnitTypes { get; }

    private int _width;
    private int _height;

    public int Resolution
    {
        get
        {
            return _resolution;
        }

        set
        {
            // Clamps the value into 1..10000; for example, 0 becomes 1 and 20000 becomes 10000.
            var resolution = Math.Max(1, Math.Min(10000, value));
            SetProperty(ref _resolution, resolution);
        }
    }

    public ResolutionUnits SelectedUnit
    {
        get => _selectedUnit;
        set => SetProperty(ref _selectedUnit, value);
    }

    public virtual bool IsSizeVisible => true;
    /// <summary>
    /// Created on first access and reused afterwards.
    /// </summary>
    public DelegateCommand<TextCompositionEventArgs> PreviewTextInputCommand => _previewTextInputCommand ?? (_previewTextInputCommand = new DelegateCommand<TextCompositionEventArgs>(PreviewTextInputCommandExecute));

    protected ResizeSettingsViewModel(int defaultWidth, int defaultHeight)
    {
        _width = defaultWidth;
        _height = defaultHeight;

        ResolutionUnitTypes = DataModelsToObservables.GetResolutionUnits();
    }

    public virtual void Apply(ExportParameters parameters)
    {
        parameters.Width = _width;
        parameters.Height = _height;
        parameters.Resolution = Resolution;
        parameters.ResolutionUnit = SelectedUnit;
    }

    public virtual void Restore(ExportParameters p)
    {
        if (p == null)
        {
            return;
        }

        Resolution = p.Resolution;
        SelectedUnit = p.ResolutionUnit;
    }

    private void PreviewTextInputCommandExecute(TextCompositionEventArgs args)
    {
        // Marking the event handled blocks any input containing a non-digit, such as "12a" or "-",
        // from reaching the text box.
        args.Handled = !IsTextNumeric(args.Text);
    }

    private static bool IsTextNumeric(String str)
    {
        var reg = new Regex("[^0-9]");
        // Empty text has no non-digit match, so it counts as numeric.
        return !reg.IsMatch(str);
    }

    public virtual bool IsValid()
    {
        return true;
    }
}
