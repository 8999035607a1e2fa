/*
 * Manages the resize choice for an export: a resize type picked from a list, and a matching
 * settings view model built from the original image size. Changing SelectedType unsubscribes from
 * the old settings object, builds a new one and subscribes to it. Any property change inside the
 * settings is then re-raised as a CurrentSettings change. The latest known image size is kept
 * apart from the original size so the original-size option can show it. ApplyTo and RestoreFrom
 * handle the type first, then delegate to the settings object.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Common.Files.Export;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.MVVM;
using Luminar.UI.ViewModels.Dialogs.Export.ResizeSettings;

namespace Luminar.UI.ViewModels.Dialogs.Export.ExportModules;

public class ResizeSectionViewModel : ObservableItem
{
    private readonly int _originalWidth;
    private readonly int _originalHeight;
    private readonly bool _isMultiExport;

    // Стан поточного CurrentSettings — для синхронізації на селекції іншої вкладки.
    private int _currentWidth;
    private int _currentHeight;

    private ResizeSettingsViewModel _currentSettings;
    private ResizeTypes _selectedType;

    public ObservableCollection<KeyValuePair<ResizeTypes, string>> ResizeTypesCollection { get; }

    public ResizeTypes SelectedType
    {
        get => _selectedType;
        set
        {
            if (SetProperty(ref _selectedType, value))
            {
                UpdateResizeSettings(value);
            }
        }
    }

    public ResizeSettingsViewModel CurrentSettings
    {
        get => _currentSettings;
        set => SetProperty(ref _currentSettings, value);
    }

    public ResizeSectionViewModel(ExportParameters initialParams, int width, int height, bool isMultiExport)
    {
        _originalWidth = width;
        _originalHeight = height;
        _currentWidth = width;
        _currentHeight = height;
        _isMultiExport = isMultiExport;

        ResizeTypesCollection = DataModelsToObservables.GetResizeTypes();
        
        // The field is set directly, bypassing the setter's equality check. Otherwise, when the
        // initial type equals the field's default value, no settings would be built at all.
        _selectedType = initialParams.ResizeType;
        UpdateResizeSettings(_selectedType);
    }

    private void UpdateResizeSettings(ResizeTypes type)
    {
        // Unsubscribing first keeps the discarded settings object from re-raising CurrentSettings
        // changes.
        if (CurrentSettings != null)
        {
            CurrentSettings.PropertyChanged -= OnCurrentSettingsPropertyChanged;
        }

        // Unknown types fall back to original size, so CurrentSettings is never null after this
        // call.
        CurrentSettings = type switch
        {
            ResizeTypes.Original => CreateOriginalSizeSettings(),
            ResizeTypes.LongEdge => new LongEdgeResizeViewModel(_originalWidth, _originalHeight),
            ResizeTypes.ShortEdge => new ShortEdgeResizeViewModel(_originalWidth, _originalHeight),
            ResizeTypes.Dimensions => new DimensionsResizeViewModel(_originalWidth, _originalHeight),
            _ => CreateOriginalSizeSettings()
        };

        if (CurrentSettings != null)
        {
            CurrentSettings.PropertyChanged += OnCurrentSettingsPropertyChanged;
        }
    }

    private OriginalSizeViewModel CreateOriginalSizeSettings()
    {
        var originalSizeViewModel = new OriginalSizeViewModel(_originalWidth, _originalHeight);
        // The new object is seeded with the latest size rather than the constructor size. For
        // example, an original of 4000x3000 with a current size of 2000x1500 shows 2000x1500.
        originalSizeViewModel.UpdateSize(_currentWidth, _currentHeight);
        return originalSizeViewModel;
    }

    public void UpdateCurrentImageSize(int width, int height)
    {
        // A zero or negative side is ignored, and the previous size is kept.
        if (width <= 0 || height <= 0)
        {
            return;
        }

        _currentWidth = width;
        _currentHeight = height;

        if (CurrentSettings is OriginalSizeViewModel originalSizeSettings)
        {
            originalSizeSettings.UpdateSize(width, height);
        }
    }

    public void ApplyTo(ExportParameters parameters)
    {
        parameters.ResizeType = SelectedType;
        CurrentSettings?.Apply(parameters);
    }

    public void RestoreFrom(ExportParameters parameters)
    {
        if (parameters == null)
        {
            return;
        }

        // If the type changes, values are restored into the newly built settings object; otherwise
        // they go into the existing one.
        SelectedType = parameters.ResizeType;

        CurrentSettings?.Restore(parameters);
    }

    public bool IsValid()
    {
        return CurrentSettings == null || CurrentSettings.IsValid();
    }

    private void OnCurrentSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        RaisePropertyChanged(nameof(CurrentSettings));
    }
}
