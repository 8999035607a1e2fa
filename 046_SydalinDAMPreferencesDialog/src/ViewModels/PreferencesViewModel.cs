/*
 * Shows two on/off choices and two read-only facts in a preferences window. InitAsync must run
 * first: it selects both switches from the stored settings while their backing fields are still
 * null, so those first assignments only raise change notifications and write nothing back. After
 * that, every pick of a different switch writes its setting at once. A smart search change is also
 * published through the event aggregator for other parts of the program. The catalogue path and
 * version string are read once in InitAsync and do not follow later changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Common.Infrastructure.Events;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Localizer.Helpers;
using Common.MVVM;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.DAM.PreferencesDialog.DataModels;
using Prism.Commands;
using Prism.Events;

namespace Luminar.DAM.PreferencesDialog.ViewModels
{
    /// <summary>
    /// The preferences dialog: the smart search and system notification switches, kept in the
    /// catalogue settings as they are chosen, the current catalogue and the program's version.
    /// The catalogue is not shown when the program runs as a plug-in or no catalogue is open.
    /// </summary>
    public class PreferencesViewModel : ObservableItem
    {
        private readonly IInstallerSettings _installerSettings;
        private readonly IDAMSettings _settings;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDAMPathsProvider _pathsProvider;
        private readonly IDialogCreator _dialogCreator;
        private readonly IApplicationInfo _applicationInfo;
        private readonly IPluginHelper _pluginHelper;
        private readonly IDAMCatalogPathsProvider _catalogPathsProvider;

        /// <summary>
        /// Null until InitAsync runs; the setter uses that null to tell the loading assignment
        /// apart from a choice made in the view.
        /// </summary>
        private Switcher _selectedSmartSearch;
        private Switcher _selectedSystemNotification;
        private string _catalogFilePath;
        private string _appVersion;
        private DelegateCommand<Window> _closeCommand;

        public PreferencesViewModel(IInstallerSettings installerSettings, IDAMSettings settings, IEventAggregator eventAggregator,
            IDAMPathsProvider pathsProvider, IDialogCreator dialogCreator, IApplicationInfo applicationInfo, IPluginHelper pluginHelper,
            IDAMCatalogPathsProvider catalogPathsProvider)
        {
            _installerSettings = installerSettings;
            _settings = settings;
            _eventAggregator = eventAggregator;
            _pathsProvider = pathsProvider;
            _dialogCreator = dialogCreator;
            _applicationInfo = applicationInfo;
            _pluginHelper = pluginHelper;
            _catalogPathsProvider = catalogPathsProvider;

            // InitAsync picks from this list with First, which throws when nothing matches; since
            // a stored boolean always maps to On or Off and both are here, it always finds one.
            // Labels are translated once, at construction.
            Switchers = new List<Switcher>
            {
                new Switcher(SwitcherEnum.On, SwitcherEnum.On.ToString().Translate()),
                new Switcher(SwitcherEnum.Off, SwitcherEnum.Off.ToString().Translate())
            };
        }

        public IReadOnlyList<Switcher> Switchers { get; }

        public Switcher SelectedSmartSearch
        {
            get => _selectedSmartSearch;
            set
            {
                // A null value and a reselection of the current switch are both ignored, so
                // neither clears nor rewrites the setting.
                if (value == null || value == _selectedSmartSearch)
                {
                    return;
                }

                // Read before the field changes, so it is false only on the first assignment, from
                // InitAsync, which must not echo the stored value back into settings or publish an
                // event.
                var wasSet = _selectedSmartSearch != null;
                _selectedSmartSearch = value;
                RaisePropertyChanged(() => SelectedSmartSearch);
                if (wasSet)
                {
                    _settings.SmartSearchEnabled = value.Key == SwitcherEnum.On;
                    // Publishes the value just written, so listeners get true for On and false for
                    // Off.
                    _eventAggregator.GetEvent<SmartSearchOptionChangedEvent>().Publish(_settings.SmartSearchEnabled);
                }
            }
        }

        public Switcher SelectedSystemNotification
        {
            get => _selectedSystemNotification;
            set
            {
                if (value == null || value == _selectedSystemNotification)
                {
                    return;
                }

                var wasSet = _selectedSystemNotification != null;
                _selectedSystemNotification = value;
                RaisePropertyChanged(() => SelectedSystemNotification);
                if (wasSet)
                {
                    // The setting tells that the reminder has been shown (or is not wanted): the
                    // switch is on while it is still to come.
                    _settings.ShowSystemNotification = value.Key == SwitcherEnum.Off;
                }
            }
        }

        /// <summary>
        /// Hidden in plug-in mode, and a missing plug-in helper counts as not plug-in mode;
        /// otherwise shown only when a catalogue path is set.
        /// </summary>
        public bool IsCatalogVisible => !(_pluginHelper?.IsPluginMode ?? false) && !string.IsNullOrEmpty(CatalogFilePath);

        public string CatalogFilePath
        {
            get => _catalogFilePath;
            private set
            {
                _catalogFilePath = value;
                RaisePropertyChanged(() => CatalogFilePath);
                // IsCatalogVisible is computed from this path, so its change is raised here too;
                // without it the view would keep the old visibility.
                RaisePropertyChanged(() => IsCatalogVisible);
            }
        }

        public string AppVersion
        {
            get => _appVersion;
            private set
            {
                _appVersion = value;
                RaisePropertyChanged(() => AppVersion);
            }
        }

        /// <summary>
        /// Read from the installer settings on every get; with no installer settings, analytics
        /// count as enabled.
        /// </summary>
        public bool IsAnalyticsDisabled => _installerSettings?.IsAnalyticsDisabled ?? false;

        /// <summary>
        /// Created on first use and then reused. The view passes its window as the parameter; a
        /// null parameter does nothing.
        /// </summary>
        public DelegateCommand<Window> CloseCommand => _closeCommand ??= new DelegateCommand<Window>(window => window?.Close());

        /// <summary>
        /// Reads the stored choices; choosing a switch afterwards stores it.
        /// </summary>
        public Task InitAsync()
        {
            SelectedSmartSearch = Switchers.First(x => x.Key == (_settings.SmartSearchEnabled ? SwitcherEnum.On : SwitcherEnum.Off));
            // Inverted mapping: ShowSystemNotification true selects Off and false selects On. The
            // setter applies the same inversion, so a later pick of On writes false.
            SelectedSystemNotification = Switchers.First(x => x.Key == (_settings.ShowSystemNotification ? SwitcherEnum.Off : SwitcherEnum.On));
            // Null when no catalogue provider is given or the provider has no current file; either
            // way IsCatalogVisible turns false.
            CatalogFilePath = _catalogPathsProvider?.CurrentCatalogFilePath;
            // Name and short version joined by one space: an AppName of "App" and an
            // AppVersionShort of "2.1" give "App 2.1". Empty without application info.
            AppVersion = _applicationInfo == null ? string.Empty : $"{_applicationInfo.AppName} {_applicationInfo.AppVersionShort}";
            // All work above is synchronous; the returned task is already complete and only lets
            // callers await it.
            return Task.CompletedTask;
        }
    }
}
