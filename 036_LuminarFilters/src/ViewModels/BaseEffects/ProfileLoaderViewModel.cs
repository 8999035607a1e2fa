using System.IO;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Localizer.Helpers;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.Models.Effects;
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;

namespace Luminar.Filters.ViewModels.BaseEffects;

/// <summary>
/// The camera profile of a raw photo's develop tool: the profile file is the optional data of the
/// tool's "Texture" parameter. The user loads a profile file, which is copied to the program's
/// folder of loaded profiles and becomes that value; reset goes back to the default profile.
/// </summary>
public class ProfileLoaderViewModel : BaseFilterItem, IResettableFilterItem
{
    private const string DefaultProfileName = "Default";
    private const string ProfilesFolderName = "CameraProfiles";
    private const string ProfileFilesFilter = "*.dcp|*.dcp";
    private const string ProfileParameterName = "Texture";

    private readonly OptionalDataModel<string> _model;
    private readonly IDialogCreator _dialogCreator;
    private readonly IPathsProvider _pathsProvider;
    private DelegateCommand _loadProfileCommand;
    private string _title;

    public ProfileLoaderViewModel(FilterModel filterModel,
        IDialogCreator dialogCreator,
        IImageComposerStorage composerStorage,
        IPathsProvider pathsProvider,
        string titleOfExpander)
    {
        _model = filterModel.GetOptionalData<string>(ProfileParameterName, titleOfExpander);
        _dialogCreator = dialogCreator;
        _pathsProvider = pathsProvider;

        if (_model != null)
        {
            _model.ValueChanged += UpdateTitle;
        }

        UpdateTitle();
    }

    /// <summary>
    /// The loaded profile's name, or "Default".
    /// </summary>
    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    public DelegateCommand LoadProfileCommand => _loadProfileCommand ??= new DelegateCommand(LoadProfileExecute, () => _model != null);

    public void Reset()
    {
        _model?.Reset();
    }

    public override string GetParamName()
    {
        return _model?.ParamName;
    }

    private void LoadProfileExecute()
    {
        var dialog = _dialogCreator.CreateLoadDialog(ProfileFilesFilter);
        if (dialog.ShowDialog() != true || string.IsNullOrEmpty(dialog.FileName))
        {
            return;
        }

        var profilesFolder = Path.Combine(_pathsProvider.GetAppSettingsFolder(), ProfilesFolderName);
        Directory.CreateDirectory(profilesFolder);
        var profilePath = Path.Combine(profilesFolder, Path.GetFileName(dialog.FileName));
        if (!string.Equals(Path.GetFullPath(dialog.FileName), Path.GetFullPath(profilePath)))
        {
            File.Copy(dialog.FileName, profilePath, true);
        }

        _model.UpdateValue(profilePath);
    }

    private void UpdateTitle()
    {
        Title = string.IsNullOrEmpty(_model?.Value) ? DefaultProfileName.Translate() : Path.GetFileNameWithoutExtension(_model.Value);
    }
}
