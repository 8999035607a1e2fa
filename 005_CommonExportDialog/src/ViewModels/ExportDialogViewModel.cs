using Common.Core.Interfaces;
using Common.ExportDialog.DataModels;
using Common.ExportDialog.Models;
using Common.Files.Export;
using Common.Infrastructure.Logics;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Plugin;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Common.ExportDialog.ViewModels
{
  public class ExportDialogViewModel : ObservableItem
  {
    private const string ExportPhaseString = "Export";

    private ExportDialogModel _exportDialogModel;
    private ParametersViewModel _parameters;

    /// <summary>
    /// True only when exactly one provider was given; the single-provider constructor always makes
    /// this true, the list constructor only for a one-element list.
    /// </summary>
    public bool IsSingleImageExport => _infoProviders?.Count() == 1;

    /// <summary> Command executed when user selects button for selecting folder. </summary>
    private DelegateCommand _selectFolderCommand;

    /// <summary> Command executed when user selects button for cancel. </summary>
    private DelegateCommand<Window> _cancelCommand;

    /// <summary> Command executed when user selects button for exporting an image. </summary>
    private DelegateCommand<Window> _exportCommand;

    private DelegateCommand<TextCompositionEventArgs> _previewTextInputCommand;

    private readonly IEnumerable<IExportInformationProvider> _infoProviders;

    private readonly bool _measurePerformance;

    /// <summary> Creates ExportDialog view model. </summary>
    /// <param name="infoProvider"> Provides information about user selected image. </param>
    /// <exception cref="ArgumentNullException"> Thrown when null was given for the info provider parameter. </exception>
    public ExportDialogViewModel(IExportInformationProvider infoProvider)
    {
      // The single provider is wrapped in an array so every other member can treat single and
      // multiple export the same way.
      _infoProviders = new[] { infoProvider ?? throw new ArgumentNullException(nameof(infoProvider)) };
      Init();
    }

    /// <summary> Initializes view model with not null infoProviders. </summary>
    /// <exception cref="ArgumentNullException">
    /// Thrown when null is given for the infoProviders parameter or collection is empty.
    /// </exception>
    // ReSharper disable once TooManyDependencies
    public ExportDialogViewModel(IEnumerable<IExportInformationProvider> infoProviders, IExportCallback exportEvents = null, bool measurePerformance = false)
    {
      // An empty collection is rejected like null, so FirstOrDefault in InitParametersViewModel
      // always finds a provider.
      if (infoProviders == null || !infoProviders.Any())
      {
        throw new ArgumentNullException(nameof(infoProviders));
      }

      _infoProviders = infoProviders;
      _measurePerformance = measurePerformance;

      Init(exportEvents);
    }

    #region Properties

    /// <summary> View model for export dialog parameters. </summary>
    public ParametersViewModel Parameters
    {
      get => _parameters;
      set
      {
        _parameters = value; 
        RaisePropertyChanged(() => Parameters);
      }
    }

    #endregion // Properties.

    #region Commands

    public DelegateCommand SelectFolderCommand => _selectFolderCommand ?? (_selectFolderCommand = new DelegateCommand(SelectFolderCommandExecute));

    public DelegateCommand<Window> CancelCommand => _cancelCommand ?? (_cancelCommand = new DelegateCommand<Window>(CancelCommandExecute));

    public DelegateCommand<Window> ExportCommand => _exportCommand ?? (_exportCommand = new DelegateCommand<Window>(ExportCommandExecute, ExportCommandCanExecute));

    public DelegateCommand<TextCompositionEventArgs> PreviewTextInputCommand => _previewTextInputCommand ?? (_previewTextInputCommand = new DelegateCommand<TextCompositionEventArgs>(PreviewTextInputCommandExecute));
    
    #endregion // Commands.

    /// <summary> Initializes the view model. </summary>
    private void Init(IExportCallback exportCallback = null)
    {
      // The overwrite prompt is handed to the model as a callback so the model can ask the user
      // without depending on a message box itself.
      _exportDialogModel = new ExportDialogModel(exportCallback)
      {
        RequestOverwrite = RequestOverwriteSingle
      };

      InitParametersViewModel();
    }

    /// <summary>
    /// Initializes parameters viewmodel.
    /// If export is for not null image, image resolution will be set.
    /// </summary>
    private void InitParametersViewModel()
    {
      IExportInformationProvider infoProvider = _infoProviders.FirstOrDefault();

      if (IsSingleImageExport)
      {
        // Only a single export knows one image's size; a multiple export starts without original
        // dimensions, so its ratio stays zero.
        _parameters = new ParametersViewModel(infoProvider.OriginalImageWidth, infoProvider.OriginalImageHeight);
      }
      else
      {
        _parameters = new ParametersViewModel();
      }

      // The first provider's path seeds the file name and folder even for a multiple export.
      string path = _exportDialogModel.GetFilePath(infoProvider);

      if (!string.IsNullOrEmpty(path))
      {
        _parameters.SetOriginalFileName(path);
        _parameters.FileLocationPath = System.IO.Path.GetDirectoryName(path);
      }

      // Hooked after _parameters is created so any size change re-evaluates whether Export is
      // enabled.
      Parameters.ResizeParameters.SizeChanged = () => ExportCommand.RaiseCanExecuteChanged();
    }

    private void SelectFolderCommandExecute()
    {
      SelectDirectoryName();
    }

    /// <summary> Shows folder dialog to select folder for file export. </summary>
    private void SelectDirectoryName()
    {
      System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
      string path = _parameters.FilePath;

      if (!string.IsNullOrEmpty(path))
      {
        string folder = System.IO.Path.GetDirectoryName(path);
        if (System.IO.Directory.Exists(folder))
        {
          // Preselects the folder only if it still exists on disk.
          folderDialog.SelectedPath = folder;
        }
      }

      if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        _parameters.FileLocationPath = folderDialog.SelectedPath;
      }
    }

    #region Actions

    /// <summary> Closes the window. </summary>
    /// <param name="window"> Export dialog window. </param>
    private void CancelCommandExecute(Window window)
    {
      window.Close();
      // Clearing the parameter only drops this method's local reference; the caller's window is
      // unaffected.
      window = null;
      _exportDialogModel.CloseDialog();
    }

    private async void ExportCommandExecute(Window window)
    {
      // The dialog closes before exporting, so the export runs after the window is gone; async
      // void means exceptions here are not observed by a caller.
      window.Close();
      window = null;

      if (_measurePerformance)
      {
        await PerformanceLogger.LogExecutionTimeAsync(ExportImages, ExportPhaseString);
      }
      else
      {
        await ExportImages();
      }
    }

    private bool ExportCommandCanExecute(Window window)
    {
      // Export is disabled while either output edge exceeds the maximum edge size.
      return Parameters.ResizeParameters.CanExport();
    }

    private async Task ExportImages()
    {
      string folderPath = _parameters.FileLocationPath;

      if (IsSingleImageExport)
      {
        ExportParameters exportParameters = _parameters.AsExportParameters();
        IExportInformationProvider infoProvider = _infoProviders.First();
        // The single-image path also carries the source image path into the export parameters.
        exportParameters.FilePathOriginalMiddle = infoProvider.OriginalImagePath;

        await _exportDialogModel.ExportImage(infoProvider, exportParameters, PluginManager.Instance.IsPluginMode);
      }
      else if (_infoProviders.Any())
      {
        List<FileExportParameters> parameters = _parameters.AsExportParameters(_infoProviders);
        await _exportDialogModel.ExportImages(parameters);
      }
    }

    #endregion // Actions

    /// <summary> Request overwrite single file and return a responce. </summary>
    /// <returns> True if user selected to overwrite the file. False otherwise. </returns>
    private bool RequestOverwriteSingle()
    {
      return MessageBox.Show(TranslatorExtension.Translate("The file with the same name already exists. Do you want to overwrite it?"), TranslatorExtension.Translate("Overwrite existing file?"), MessageBoxButton.YesNo) == MessageBoxResult.Yes;
    }

    private static bool IsTextNumeric(string str)
    {
      // Matches any character that is not an ASCII digit; an empty string has no match and counts
      // as numeric.
      System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("[^0-9]"); //regex that matches disallowed text
      return !reg.IsMatch(str);
    }

    private void PreviewTextInputCommandExecute(TextCompositionEventArgs args)
    {
      // Marking the event handled stops non-digit characters from reaching the text box.
      args.Handled = !IsTextNumeric(args.Text);
    }
  }
}
