/*
 * Lets the user pick a .cube or .3dl table file through a load dialog, copies it into a LUTs
 * folder under the app settings folder and stores the copy's path as the optional model value. The
 * model's ValueChanged event drives Title, so loading, resetting and any outside change to the
 * value all refresh the shown name the same way.
 */
using System.IO;
using System.IO.Abstractions;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Localizer.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models.Effects;
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;
using Prism.Events;

namespace Luminar.Filters.ViewModels.BaseEffects;

/// <summary>
/// The colour lookup table of the lookup mapping filter: the user loads a table file, which is
/// copied to the program's folder of loaded tables and becomes the filter's value; reset goes back
/// to none.
/// </summary>
public class LutLoaderViewModel : BaseFilterItem, IResettableFilterItem
{
    /// <summary>
    /// Passed through Translate before display, so the shown text is the localized form of this
    /// key.
    /// </summary>
    private const string EmptyLutName = "None";
    private const string LutsFolderName = "LUTs";
    /// <summary>
    /// The description and the pattern are separated by a pipe, and both list the two extensions,
    /// so the dialog offers only those files.
    /// </summary>
    private const string LutFilesFilter = "*.cube;*.3dl|*.cube;*.3dl";

    private readonly OptionalDataModel<string> _model;
    private readonly IPathsProvider _pathsProvider;
    private readonly IDialogCreator _dialogCreator;
    private readonly IFileSystem _fileSystem;
    private DelegateCommand _loadLutCommand;
    private string _title;

    public LutLoaderViewModel(OptionalDataModel<string> model,
        IPathsProvider pathsProvider,
        IDialogCreator dialogCreator,
        IEventAggregator eventAggregator,
        IFileSystem fileSystem,
        IAssetsLoader assetsLoader,
        IExtensionsManager extensionsManager,
        ILicenseChecker licenseChecker,
        IDispatcher dispatcher,
        IApplicationInfo applicationInfo)
    {
        _model = model;
        _pathsProvider = pathsProvider;
        _dialogCreator = dialogCreator;
        _fileSystem = fileSystem;

        _model.ValueChanged += UpdateTitle;
        // Called once here because the event fires only on later changes; without this call, Title
        // would stay null until the first change.
        UpdateTitle();
    }

    /// <summary>
    /// The loaded table's name, or "None".
    /// </summary>
    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    public DelegateCommand LoadLutCommand => _loadLutCommand ??= new DelegateCommand(LoadLutCommandExecute);

    public void Reset()
    {
        _model.Reset();
    }

    public override string GetParamName()
    {
        return _model.ParamName;
    }

    private void LoadLutCommandExecute()
    {
        var dialog = _dialogCreator.CreateLoadDialog(LutFilesFilter);
        // Cancel, a dialog closed without a result, or an empty file name leaves the model and the
        // folder untouched.
        if (dialog.ShowDialog() != true || string.IsNullOrEmpty(dialog.FileName))
        {
            return;
        }

        var lutsFolder = Path.Combine(_pathsProvider.GetAppSettingsFolder(), LutsFolderName);
        _fileSystem.Directory.CreateDirectory(lutsFolder);
        var lutPath = Path.Combine(lutsFolder, Path.GetFileName(dialog.FileName));
        // Skips the copy when the chosen file already is the stored copy, so a file is never
        // copied onto itself. Path.GetFullPath turns both sides into full paths before they are
        // compared.
        if (!string.Equals(Path.GetFullPath(dialog.FileName), Path.GetFullPath(lutPath)))
        {
            // Overwrite is on, so a table with the same file name replaces the earlier one:
            // choosing D:\looks\film.cube twice with different contents keeps only the latest.
            _fileSystem.File.Copy(dialog.FileName, lutPath, true);
        }

        // Stores the copy's path, not the chosen one, so the value no longer depends on where the
        // original file lives. ValueChanged then sets Title, for example to film.
        _model.UpdateValue(lutPath);
    }

    private void UpdateTitle()
    {
        Title = string.IsNullOrEmpty(_model.Value) ? EmptyLutName.Translate() : Path.GetFileNameWithoutExtension(_model.Value);
    }
}
