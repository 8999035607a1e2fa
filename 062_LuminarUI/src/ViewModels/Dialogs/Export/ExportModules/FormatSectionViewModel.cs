/*
 * Holds the chosen export file format and a settings view model for that format, which is rebuilt
 * whenever the format changes. Setting SelectedFormat replaces CurrentSettings with a fresh
 * object. So RestoreFrom sets the format before restoring values into whatever settings object
 * results. ApplyTo writes the format and then lets the settings object add its own values.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Common.Files.Export;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.MVVM;
using Luminar.UI.ViewModels.Dialogs.Export.ExportFormats;
using Prism.Mvvm;

namespace Luminar.UI.ViewModels.Dialogs.Export.ExportModules;

public class FormatSectionViewModel : ObservableItem
{
    private object _currentSettings;
    private FileFormats _selectedFormat;

    public ObservableCollection<KeyValuePair<FileFormats, string>> Formats { get; }

    public FileFormats SelectedFormat
    {
        get => _selectedFormat;
        set
        {
            if (SetProperty(ref _selectedFormat, value))
            {
                UpdateSettings(value);
            }
        }
    }

    public object CurrentSettings
    {
        get => _currentSettings;
        private set => SetProperty(ref _currentSettings, value);
    }

    public FormatSectionViewModel(FileFormats initialFormat)
    {
        Formats = DataModelsToObservables.GetFileFormats();
        // The field is assigned directly so the settings are built exactly once here. The raises
        // below then notify bindings by hand.
        _selectedFormat = initialFormat;
        UpdateSettings(initialFormat);
        RaisePropertyChanged(nameof(SelectedFormat));
        RaisePropertyChanged(nameof(CurrentSettings));
    }

    private void UpdateSettings(FileFormats format)
    {
        // Formats without a case here yield null. RestoreFrom and ApplyTo then skip the settings
        // step.
        CurrentSettings = format switch
        {
            FileFormats.Jpeg => new JpegFormatViewModel(),
            FileFormats.Png => new PngFormatViewModel(),
            FileFormats.Tiff => new TiffFormatViewModel(),
            FileFormats.Jpeg2000 => new Jpeg2000FormatViewModel(),
            FileFormats.Psd => new PhotoshopFormatViewModel(),
            FileFormats.Pdf => new PdfFormatViewModel(),
            FileFormats.Dng => new DngFormatViewModel(),
            _ => null
        };
    }

    public void RestoreFrom(ExportParameters parameters)
    {
        if (parameters == null)
        {
            return;
        }

        // This must run first. A changed format discards the old settings object, so restoring
        // into it earlier would be lost. An unchanged format keeps the existing object, which is
        // restored in place.
        SelectedFormat = parameters.FileFormat;

        // The pattern match also guards against the null produced for unlisted formats.
        if (CurrentSettings is ExportFormatBase setting)
        {
            setting.Restore(parameters);
        }
    }

    public void ApplyTo(ExportParameters parameters)
    {
        parameters.FileFormat = SelectedFormat;

        if (CurrentSettings is ExportFormatBase setting)
        {
            setting.Apply(parameters);
        }
    }
}
