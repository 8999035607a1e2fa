using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Forms;
using Common.BatchProcessing.Enums;
using Common.BatchProcessing.ViewModels.Base;
using Common.BatchProcessing.Models;
using Common.BatchProcessing.ViewModels.Settings;
using Common.Localizer.Helpers;
using Prism.Commands;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Common.BatchProcessing.ViewModels
{
    using DataModels;

    /// <summary>
    /// SettingsViewModel
    /// </summary>
    /// <seealso cref="BatchBaseViewModel" />
    public class SettingsViewModel : BatchBaseViewModel
    {
        #region Fields

        private bool _isAdvancedVisible;
        private bool _isWebSettingsSelected;
        private bool _isMailSettingsSelected;
        private bool _isLastUsedSettingsSelected;
        private bool _isScrollBottom;

        private SettingsModel _model;
        private HDRSettingsViewModel _hdrSettingsViewModel;
        private SharpenViewModel _sharpenViewModel;
        private PresetsViewModel _presetsViewModel;
        private ResizeViewModel _resizeViewModel;
        private ExportViewModel _exportViewModel;
        private NamingViewModel _namingViewModel;

        private ObservableCollection<SettingsPresetData> _settings;

        DelegateCommand _applyWebSettingsCommand;
        DelegateCommand _applyMailSettingsCommand;
        DelegateCommand _applyLastUsedSettingsCommand;

        DelegateCommand _navigateToLoadCommand;
        DelegateCommand _navigateToProcessCommand;

        DelegateCommand _addSettingsCommand;

        DelegateCommand<bool?> _setAdvancedVisibilityCommand;
        DelegateCommand<SettingsPresetData> _deleteSettingsCommand;
        DelegateCommand<SettingsPresetData> _readSettingsCommand;
        DelegateCommand<SettingsPresetData> _saveSettingsCommand;
        DelegateCommand<RoutedEventArgs> _saveSettingsOnLeaveCommand;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsViewModel"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="appSettingsFolder">The application settings folder.</param>
        public SettingsViewModel(BatchData data, string appSettingsFolder)
        {
            Width = 700;
            Height = 437;
            IsShowHeader = true;

            _model = new SettingsModel(data, appSettingsFolder);
            _resizeViewModel = new ResizeViewModel();
            _hdrSettingsViewModel = new HDRSettingsViewModel();
            _sharpenViewModel = new SharpenViewModel();
            _presetsViewModel = new PresetsViewModel();
            _exportViewModel = new ExportViewModel();
            // The naming view model is built from the first file name, so _model has to exist
            // before it does.
            _namingViewModel = new NamingViewModel(_model.GetFirstFileName());

            // Each child view model must exist before this call, because UpdateSettings pushes
            // every section of the loaded settings into all six of them.
            UpdateSettings(_model.Data.Settings);
            // Init runs after UpdateSettings so the last-used radio state and the preset list are
            // set up over already-populated child view models.
            Init();
        }

        #endregion Constructors

        #region Commands

        /// <summary>
        /// Gets the navigate to load command.
        /// </summary>
        /// <value>
        /// The navigate to load command.
        /// </value>
        public DelegateCommand NavigateToLoadCommand =>
            _navigateToLoadCommand ?? (_navigateToLoadCommand =
                new DelegateCommand(RaiseNavigateToLoad));

        /// <summary>
        /// Gets the navigate to process command.
        /// </summary>
        /// <value>
        /// The navigate to process command.
        /// </value>
        public DelegateCommand NavigateToProcessCommand =>
            _navigateToProcessCommand ?? (_navigateToProcessCommand =
                new DelegateCommand(RaiseNavigateToProcess));

        /// <summary>
        /// Gets the set advanced visibility command.
        /// </summary>
        /// <value>
        /// The set advanced visibility command.
        /// </value>
        public DelegateCommand<bool?> SetAdvancedVisibilityCommand =>
            _setAdvancedVisibilityCommand ?? (_setAdvancedVisibilityCommand =
                new DelegateCommand<bool?>(v =>
                    {IsAdvancedVisible = v.GetValueOrDefault();}));

        /// <summary>
        /// Gets the apply web settings command.
        /// </summary>
        /// <value>
        /// The apply web settings command.
        /// </value>
        public DelegateCommand ApplyWebSettingsCommand =>
            _applyWebSettingsCommand ?? (_applyWebSettingsCommand =
                new DelegateCommand(ApplyWebSettings));

        /// <summary>
        /// Gets the apply mail settings command.
        /// </summary>
        /// <value>
        /// The apply mail settings command.
        /// </value>
        public DelegateCommand ApplyMailSettingsCommand =>
            _applyMailSettingsCommand ?? (_applyMailSettingsCommand =
                new DelegateCommand(ApplyMailSettings));

        /// <summary>
        /// Gets the apply last used settings command.
        /// </summary>
        /// <value>
        /// The apply last used settings command.
        /// </value>
        public DelegateCommand ApplyLastUsedSettingsCommand =>
            _applyLastUsedSettingsCommand ?? (_applyLastUsedSettingsCommand =
                new DelegateCommand(ApplyLastUsedSettings));

        /// <summary>
        /// Gets the add settings command.
        /// </summary>
        /// <value>
        /// The add settings command.
        /// </value>
        public DelegateCommand AddSettingsCommand =>
            _addSettingsCommand ?? (_addSettingsCommand =
                new DelegateCommand(AddSettings));

        /// <summary>
        /// Gets the delete settings command.
        /// </summary>
        /// <value>
        /// The delete settings command.
        /// </value>
        public DelegateCommand<SettingsPresetData> DeleteSettingsCommand =>
            _deleteSettingsCommand ?? (_deleteSettingsCommand = 
                new DelegateCommand<SettingsPresetData>(DeleteSettings));

        /// <summary>
        /// Gets the read settings command.
        /// </summary>
        /// <value>
        /// The read settings command.
        /// </value>
        public DelegateCommand<SettingsPresetData> ReadSettingsCommand =>
            _readSettingsCommand ?? (_readSettingsCommand = 
                new DelegateCommand<SettingsPresetData>(ReadSettings));

        /// <summary>
        /// Gets the save settings command.
        /// </summary>
        /// <value>
        /// The save settings command.
        /// </value>
        public DelegateCommand<SettingsPresetData> SaveSettingsCommand =>
            _saveSettingsCommand ?? (_saveSettingsCommand = 
                new DelegateCommand<SettingsPresetData>(SaveSettings));

        /// <summary>
        /// Gets the save settings on leave command.
        /// </summary>
        /// <value>
        /// The save settings on leave command.
        /// </value>
        public DelegateCommand<RoutedEventArgs> SaveSettingsOnLeaveCommand =>
            _saveSettingsOnLeaveCommand ?? (_saveSettingsOnLeaveCommand = 
                new DelegateCommand<RoutedEventArgs>(SaveSettings));
        #endregion Commands

        #region Properies

        /// <summary>
        /// Gets or sets a value indicating whether this instance is advanced visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is advanced visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsAdvancedVisible
        {
            get => _isAdvancedVisible;
            set
            {
                _isAdvancedVisible = value;

                RaisePropertyChanged<bool>(() => IsAdvancedVisible);
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is last used avaliable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is last used avaliable; otherwise, <c>false</c>.
        /// </value>
        public bool IsLastUsedAvaliable
        {
            get => _model.IsLastUsedAvaliable;
            set
            {
                _model.IsLastUsedAvaliable = value;

                RaisePropertyChanged<bool>(() => IsLastUsedAvaliable);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is last used settings selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is last used settings selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsLastUsedSettingsSelected
        {
            get => _isLastUsedSettingsSelected;
            set
            {
                _isLastUsedSettingsSelected = value;

                RaisePropertyChanged<bool>(() => IsLastUsedSettingsSelected);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is mail settings selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is mail settings selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsMailSettingsSelected
        {
            get => _isMailSettingsSelected;
            set
            {
                _isMailSettingsSelected = value;

                RaisePropertyChanged<bool>(() => IsMailSettingsSelected);
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether this instance is web settings selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is web settings selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsWebSettingsSelected
        {
            get => _isWebSettingsSelected;
            set
            {
                _isWebSettingsSelected = value;

                RaisePropertyChanged<bool>(() => IsWebSettingsSelected);
            }
        }

        /// <summary>
        /// Gets or sets the settings.
        /// </summary>
        /// <value>
        /// The settings.
        /// </value>
        public ObservableCollection<SettingsPresetData> Settings
        {
            get => _settings;
            set
            {
                _settings = value;

                RaisePropertyChanged(() => Settings);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is scroll bottom.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is scroll bottom; otherwise, <c>false</c>.
        /// </value>
        public bool IsScrollBottom
        {
            get => _isScrollBottom;
            set
            {
                _isScrollBottom = value;

                RaisePropertyChanged<bool>(() => IsScrollBottom);
            }
        }

        /// <summary>
        /// Gets the sharpen view model.
        /// </summary>
        /// <value>
        /// The sharpen view model.
        /// </value>
        public SharpenViewModel SharpenViewModel => _sharpenViewModel;

        /// <summary>
        /// Gets the hdr settings view model.
        /// </summary>
        /// <value>
        /// The hdr settings view model.
        /// </value>
        public HDRSettingsViewModel HDRSettingsViewModel => _hdrSettingsViewModel;

        /// <summary>
        /// Gets the presets view model.
        /// </summary>
        /// <value>
        /// The presets view model.
        /// </value>
        public PresetsViewModel PresetsViewModel => _presetsViewModel;

        /// <summary>
        /// Gets the export view model.
        /// </summary>
        /// <value>
        /// The export view model.
        /// </value>
        public ExportViewModel ExportViewModel => _exportViewModel;

        /// <summary>
        /// Gets the resize view model.
        /// </summary>
        /// <value>
        /// The resize view model.
        /// </value>
        public ResizeViewModel ResizeViewModel => _resizeViewModel;

        /// <summary>
        /// Gets the naming view model.
        /// </summary>
        /// <value>
        /// The naming view model.
        /// </value>
        public NamingViewModel NamingViewModel => _namingViewModel;

        /// <summary>
        /// Gets a value indicating whether this instance is raw develop apply.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is raw develop apply; otherwise, <c>false</c>.
        /// </value>
        public override bool IsRawDevelopApply => Core.Containers.AppStorages.AppSettings.IsRawDevelopApplyInLoadImage;

        #endregion Properies

        #region Methods

        private void UpdateSettings(BatchSettings settings)
        {
            _resizeViewModel.Init(settings.ResizeSettings);
            _hdrSettingsViewModel.Init(settings.HDRSettings);
            _sharpenViewModel.Init(settings.SharpenSettings);
            _presetsViewModel.Init(settings.PresetsSettings);
            _exportViewModel.Init(settings.ExportSettings);
            _namingViewModel.Init(settings.NamingSettings);
        }

        private void Init()
        {
            IsLastUsedSettingsSelected = IsLastUsedAvaliable;

            Settings = new ObservableCollection<SettingsPresetData>();
            var settings = _model.GetSettingsFiles();

            if (settings != null)
            {
                Settings.AddRange(settings);
            }
        }

        private void RaiseNavigateToLoad()
        {
            NavgateTo?.Invoke(BatchNavigationEnum.Load, _model.Data);
        }

        private void RaiseNavigateToProcess()
        {
            // The output directory is checked or created before the empty-path test below, so the
            // test sees the directory state left by the model.
            _model.CheckAndCreateDirectory();

            // Processing needs an export directory; with none, the user gets an error box and
            // stays on this step with nothing saved.
            if (string.IsNullOrEmpty(_model.Data.Settings.NamingSettings.ExportDirectory))
            {
                MessageBox.Show(TranslatorExtension.Translate("You should choose output folder path"),
                    Infrastructure.Logics.ApplicationHelper.Instance.AppInfo.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }

            // The presets view model flushes its values into the shared settings first, so that
            // the selected preset and amount read next, and the last-used settings saved after
            // them, are current.
            _presetsViewModel.UpdateSettings();
            _model.Data.Preset = _presetsViewModel.SelectedPreset;  
            // A null preset means none is selected, so no amount is set.
            if (_model.Data.Preset != null)
                _model.Data.Preset.Amount = _presetsViewModel.PresetAmount * 0.01;
            // Last-used settings are saved only after the export path check passes, so a rejected
            // attempt does not overwrite them.
            _model.SaveLastUsedSettings();

            NavgateTo?.Invoke(BatchNavigationEnum.Processing, _model.Data);
        }

        private void ApplyWebSettings()
        {
            // The model's settings change before UpdateSettings, which then re-initialises every
            // child view model from the new values.
            _model.SetWebSettings();
            ResetSettingsSelection(false, false, true);
            UpdateSettings(_model.Data.Settings);
        }

        private void ApplyMailSettings()
        {
            // Here the selection is reset before the model call, whereas the web and last-used
            // handlers reset it afterwards; both orders end in the same flags.
            ResetSettingsSelection(false, true, false);
            _model.SetMailSettings();
            UpdateSettings(_model.Data.Settings);
        }

        private void ApplyLastUsedSettings()
        {
            _model.SetLastUsedSettings();
            ResetSettingsSelection(true, false, false);
            UpdateSettings(_model.Data.Settings);
        }

        /// <summary>
        /// This adds an empty, unsaved row for the user to name; it is written to disk only when
        /// SaveSettings runs with a non-empty name.
        /// </summary>
        private void AddSettings()
        {
            Settings.Add(new SettingsPresetData
            {
                Name = string.Empty,
                Exist = false
            });

            // This asks the view to scroll down so the new row at the end of the list is visible.
            IsScrollBottom = true;
        }

        /// <summary>
        /// An empty name means the user left a new row unnamed, so the row is dropped instead of
        /// saved.
        /// </summary>
        private void SaveSettings(SettingsPresetData data)
        {
            if (string.IsNullOrEmpty(data.Name))
            {
                Settings.Remove(data);
            }
            else
            {
                // Child view model values are flushed into the settings before the model writes
                // them under this name.
                _presetsViewModel.UpdateSettings();
                
                if (_model.SaveSettings(data.Name))
                {
                    // After a save succeeds, only the saved preset is marked selected and the web,
                    // mail and last-used flags are cleared.
                    ResetSettingsSelection(false, false, false);

                    data.Exist = true;
                    data.Selected = true;
                }
                else
                    MessageBox.Show(TranslatorExtension.Translate("Error occurred during settings saving"));
            }
        }

        /// <summary>
        /// This runs when an element loses focus; it saves only a row that has never been saved, so
        /// a row that already exists is not rewritten each time the user leaves it.
        /// </summary>
        private void SaveSettings(RoutedEventArgs args)
        {
            // The preset row is found through the DataContext of the element that raised the
            // event; any other source is ignored.
            if (!(args.OriginalSource is System.Windows.FrameworkElement sender))
                return;

            if (!(sender.DataContext is SettingsPresetData data))
                return;

            if (data.Exist)
                return;

            SaveSettings(data);
        }

        private void ReadSettings(SettingsPresetData data)
        {
            // If a preset cannot be read, it is removed from the list as well as reported.
            if (!_model.ReadSettings(data.Name, false))
            {
                MessageBox.Show(TranslatorExtension.Translate("Error occurred during settings reading"));
                Settings.Remove(data);
            }
            else
            {
                // Child view models are refreshed from the settings just read before the selection
                // is changed.
                UpdateSettings(_model.Data.Settings);

                ResetSettingsSelection(false, false, false);
                data.Selected = true;
            }
        }

        /// <summary>
        /// Every preset row is cleared first, so at most one list row, plus whichever built-in flag
        /// is passed, ends up selected.
        /// </summary>
        private void ResetSettingsSelection(bool lastUsed, bool eMail, bool web)
        {
            foreach (var setting in Settings)
            {
                setting.Selected = false;
            }

            IsLastUsedSettingsSelected = lastUsed;
            IsMailSettingsSelected = eMail;
            IsWebSettingsSelected = web;
        }

        private void DeleteSettings(SettingsPresetData data)
        {
            // The file is deleted by name before the row is removed; the row goes even if the name
            // matched nothing.
            _model.DeleteSettings(data.Name);
            Settings.Remove(data);
        }

        #endregion Methods

        #region Overriding

        /// <summary>
        /// Called when navigate to.
        /// </summary>
        /// <param name="data"></param>
        public override void OnNavigateTo(BatchData data)
        {
            // This step works on the data handed in by navigation, replacing the instance given to
            // the constructor.
            _model.Data = data;

            // The HDR section learns whether the loaded images are bracketed each time this step
            // is entered.
            _hdrSettingsViewModel.IsBracketedData = data.BracketSettings.IsBracketed;
        }

        /// <summary>
        /// Called when close.
        /// </summary>
        public override void OnClose()
        {
        }

        #endregion Overriding
    }
}
