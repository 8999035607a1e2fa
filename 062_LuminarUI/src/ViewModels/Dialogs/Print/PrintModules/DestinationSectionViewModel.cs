/*
 * Lists print destinations (installed printers plus PDF and JPEG file targets) and loads the paper
 * sizes, orientation, borderless flag and page margins for the chosen one. It remembers paper
 * choices per destination in a dictionary keyed by printer name, or by a bracketed destination
 * name for file targets. RestoreFromAsync fills the lists from saved parameters and then reloads
 * paper sizes once, and ApplyTo writes the current state back. Catalog and margin lookups run on
 * background tasks, and request counters make sure only the newest result is applied. The
 * _isRestoring and _isApplyingPaperSettings flags stop reloads and remembering while selections
 * are set in bulk.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using Common.Files.Print;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels.Print.Enums;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.UI.DataModels;
using Common.Infrastructure.MenuItems;
using Luminar.UI.DataModels.Print;
using Luminar.UI.Interfaces;
using Prism.Commands;

namespace Luminar.UI.ViewModels.Dialogs.Print.PrintModules
{
    public class DestinationSectionViewModel : ObservableItem
    {
        private readonly IPrinterService _printerService;
        private readonly IDispatcher _dispatcher;
        /// <summary>
        /// Largest width or height difference still treated as unchanged in IsAddedOrResized: a
        /// change of 0.005 is ignored, a change of 0.02 counts as a resize.
        /// </summary>
        private const double PaperSizeTolerance = 0.01;
        /// <summary>
        /// Keys compare ignoring case, so "Office" and "office" share one entry.
        /// </summary>
        private readonly Dictionary<string, PrinterPaperSettings> _paperSettings = new Dictionary<string, PrinterPaperSettings>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Entry that opens the paper forms dialog instead of being selected; it is listed only for
        /// non-printer destinations.
        /// </summary>
        private readonly NotSelectableMenuItem _customSizeItem;
        private PrintDestinationItemViewModel _selectedDestination;
        private PaperSizeItemViewModel _selectedPaperSize;
        private PrintOrientations _selectedOrientation;
        private bool _isBorderless;
        private bool _hasPrinters;
        /// <summary>
        /// Set while RestoreFromAsync assigns selections, so the destination setter starts no
        /// reload and RememberPaperSettings does not overwrite restored entries.
        /// </summary>
        private bool _isRestoring;
        /// <summary>
        /// Set while ReloadPaperSizesAsync replaces the list and selections, so each intermediate
        /// property change neither stores settings nor starts a margin reload.
        /// </summary>
        private bool _isApplyingPaperSettings;
        /// <summary>
        /// Key of the destination whose sizes currently fill PaperSizes; RememberPaperSettings
        /// stores only while the selected destination still matches it.
        /// </summary>
        private string _paperSizesSettingsKey;
        /// <summary>
        /// Each reload increments its counter and captures the value; a task that finishes after a
        /// newer request has started drops its result.
        /// </summary>
        private int _paperSizesRequestId;
        private int _pageMarginsRequestId;
        private int _mediaType;
        private double _jpegQuality = 100;
        private Thickness _pageMargins = PrintPageLayout.DefaultMargins;
        /// <summary>
        /// Custom paper shown as the kind -1 entry; it is only set for printer destinations.
        /// </summary>
        private PrinterCustomPaper _customPaper;
        private byte[] _driverSettings;
        private DelegateCommand _openPrinterSettingsCommand;
        private CancellationTokenSource _paperFormsCancellation;

        public ObservableCollection<PrintDestinationItemViewModel> Destinations { get; } = new ObservableCollection<PrintDestinationItemViewModel>();
        public ObservableCollection<ICommonMenuItem> PaperSizes { get; } = new ObservableCollection<ICommonMenuItem>();
        public ObservableCollection<KeyValuePair<PrintOrientations, string>> Orientations { get; }

        public PrintDestinationItemViewModel SelectedDestination
        {
            get { return _selectedDestination; }
            set { SetProperty(ref _selectedDestination, value, OnSelectedDestinationChanged); }
        }

        public PaperSizeItemViewModel SelectedPaperSize
        {
            get { return _selectedPaperSize; }
            set { SetProperty(ref _selectedPaperSize, value, OnPaperSettingsChanged); }
        }

        public PrintOrientations SelectedOrientation
        {
            get { return _selectedOrientation; }
            set { SetProperty(ref _selectedOrientation, value, OnPaperSettingsChanged); }
        }

        public bool IsBorderless
        {
            get { return _isBorderless; }
            private set { SetProperty(ref _isBorderless, value, OnPaperSettingsChanged); }
        }

        /// <summary>
        /// The paper's long and short sides let orientation decide the layout: a 210 x 297 paper in
        /// landscape gives PageWidth 297 and PageHeight 210.
        /// </summary>
        public double PageWidth => IsLandscape ? GetPaperLongSide() : GetPaperShortSide();
        public double PageHeight => IsLandscape ? GetPaperShortSide() : GetPaperLongSide();

        public Thickness PageMargins
        {
            get { return _pageMargins; }
            private set { SetProperty(ref _pageMargins, value); }
        }

        private bool IsLandscape => SelectedOrientation == PrintOrientations.Landscape;

        public int MediaType
        {
            get { return _mediaType; }
            set { SetProperty(ref _mediaType, value, OnMediaTypeChanged); }
        }

        public double JpegQuality
        {
            get { return _jpegQuality; }
            set { SetProperty(ref _jpegQuality, value); }
        }

        public bool HasPrinters
        {
            get { return _hasPrinters; }
            private set { SetProperty(ref _hasPrinters, value); }
        }

        public bool IsPrinterSelected => SelectedDestination?.IsPrinter == true;
        public bool IsJpegSelected => SelectedDestination?.Destination == PrintDestinations.File_Jpeg;

        /// <summary>
        /// Created on first access; ObservesProperty re-queries CanExecute whenever
        /// SelectedDestination changes, so the command is enabled only for printers.
        /// </summary>
        public DelegateCommand OpenPrinterSettingsCommand =>
            _openPrinterSettingsCommand ??= new DelegateCommand(OpenPrinterSettingsCommandExecute, OpenPrinterSettingsCommandCanExecute)
                .ObservesProperty(() => SelectedDestination);

        public DestinationSectionViewModel(IPrinterService printerService, IDispatcher dispatcher)
        {
            _printerService = printerService;
            _dispatcher = dispatcher;
            // The dialog is queued on the dispatcher so it opens after the menu action returns,
            // and errors from the unawaited edit are logged.
            _customSizeItem = new NotSelectableMenuItem("Custom Size...".Translate(), () => _dispatcher.BeginInvoke(() => EditPaperFormsAsync().DontAwaitLogError(), DispatcherPriority.Normal));
            // Groups both lists by GroupName in their default collection views; the
            // null-conditionals skip grouping when no view exists.
            CollectionViewSource.GetDefaultView(Destinations)?.GroupDescriptions?.Add(new PropertyGroupDescription(nameof(ICommonMenuItem.GroupName)));
            CollectionViewSource.GetDefaultView(PaperSizes)?.GroupDescriptions?.Add(new PropertyGroupDescription(nameof(ICommonMenuItem.GroupName)));
            Orientations = new ObservableCollection<KeyValuePair<PrintOrientations, string>>
            {
                new KeyValuePair<PrintOrientations, string>(PrintOrientations.Landscape, "Horizontal".Translate()),
                new KeyValuePair<PrintOrientations, string>(PrintOrientations.Portrait, "Vertical".Translate())
            };
        }

        /// <summary>
        /// Printers are enumerated on a background task and the rest continues on the captured
        /// context. The destination setter's own reload is suppressed during restore, and one
        /// reload runs after the flag clears so paper sizes use the restored settings.
        /// </summary>
        public async Task RestoreFromAsync(PrintParameters parameters)
        {
            IReadOnlyList<PrinterDescription> printers = await Task.Run(() => _printerService?.GetPrinters() ?? new List<PrinterDescription>()).KeepContext();
            _isRestoring = true;
            try
            {
                FillDestinations(printers);
                FillPaperSettings(parameters?.PaperSettingsByPrinter);
                HasPrinters = printers.Count > 0;
                // A saved destination that no longer exists, such as a removed printer, falls back
                // to the default printer, then the first printer, then PDF.
                SelectedDestination = FindDestination(parameters) ?? GetFallbackDestination(printers);
                JpegQuality = parameters?.JpegQuality ?? 100;
            }
            finally
            {
                _isRestoring = false;
            }

            await ReloadPaperSizesAsync().KeepContext();
        }

        public void CancelPaperFormsEdit()
        {
            _paperFormsCancellation?.Cancel();
            _paperFormsCancellation = null;
        }

        /// <summary>
        /// When nothing is selected the destination defaults to Printer and the paper kind to 0.
        /// Driver settings are written only for printers, and the per-printer list is rebuilt from
        /// new PrinterPaperSettings objects.
        /// </summary>
        public void ApplyTo(PrintParameters parameters)
        {
            if (parameters == null)
                return;

            parameters.Destination = SelectedDestination?.Destination ?? PrintDestinations.Printer;
            parameters.PrinterName = SelectedDestination?.PrinterName ?? string.Empty;
            parameters.PaperSizeKind = SelectedPaperSize?.Kind ?? 0;
            parameters.CustomPaper = GetSelectedCustomPaper();
            parameters.Orientation = SelectedOrientation;
            parameters.IsBorderless = IsBorderless;
            parameters.DriverSettings = IsPrinterSelected ? _driverSettings : null;
            parameters.JpegQuality = JpegQuality;
            parameters.PaperSettingsByPrinter = _paperSettings.Values
                .Select(x => new PrinterPaperSettings(x.PrinterName, x.PaperSizeKind, x.Orientation, x.IsBorderless, x.CustomPaper, x.DriverSettings))
                .ToList();
        }

        /// <summary>
        /// Printers come first in enumeration order, skipping any for which CreatePrinter returns
        /// null; the PDF and JPEG entries follow them.
        /// </summary>
        private void FillDestinations(IReadOnlyList<PrinterDescription> printers)
        {
            Destinations.Clear();
            foreach (PrinterDescription printer in printers)
            {
                PrintDestinationItemViewModel item = PrintDestinationItemViewModel.CreatePrinter(printer);
                if (item != null)
                    Destinations.Add(item);
            }

            Destinations.Add(PrintDestinationItemViewModel.CreatePdfFile());
            Destinations.Add(PrintDestinationItemViewModel.CreateJpegFile());
        }

        /// <summary>
        /// File destinations match by destination kind and printers by exact, case-sensitive name;
        /// returns null when nothing matches.
        /// </summary>
        private PrintDestinationItemViewModel FindDestination(PrintParameters parameters)
        {
            if (parameters == null)
                return null;

            return parameters.Destination != PrintDestinations.Printer
                ? Destinations.FirstOrDefault(destination => destination.Destination == parameters.Destination)
                : Destinations.FirstOrDefault(destination => destination.IsPrinter && destination.PrinterName == parameters.PrinterName);
        }

        /// <summary>
        /// Prefers the printer flagged as default, then the first printer; with no printers the PDF
        /// file entry is chosen.
        /// </summary>
        private PrintDestinationItemViewModel GetFallbackDestination(IReadOnlyList<PrinterDescription> printers)
        {
            PrinterDescription defaultPrinter = printers.FirstOrDefault(printer => printer.IsDefault) ?? printers.FirstOrDefault();
            return defaultPrinter != null
                ? Destinations.FirstOrDefault(destination => destination.IsPrinter && destination.PrinterName == defaultPrinter.Name)
                : Destinations.FirstOrDefault(destination => destination.Destination == PrintDestinations.File_Pdf);
        }

        /// <summary>
        /// The derived flags are raised even during restore, but the reload is skipped then because
        /// RestoreFromAsync reloads once at its end.
        /// </summary>
        private void OnSelectedDestinationChanged()
        {
            RaisePropertyChanged(nameof(IsPrinterSelected));
            RaisePropertyChanged(nameof(IsJpegSelected));

            if (_isRestoring)
                return;

            ReloadPaperSizesAsync().DontAwaitLogError();
        }

        /// <summary>
        /// Key, printer name and driver use are captured before the await so the loaded catalog is
        /// paired with the destination of this request. File destinations ask for the catalog with
        /// an empty printer name.
        /// </summary>
        private async Task ReloadPaperSizesAsync(string preferredPaperSizeName = null)
        {
            int requestId = ++_paperSizesRequestId;
            string settingsKey = GetPaperSettingsKey(SelectedDestination);
            string printerName = GetPaperCatalogPrinterName(SelectedDestination);
            bool canUseDriver = SelectedDestination?.IsPrinter == true;
            PrinterPaperCatalog catalog = await Task.Run(() => _printerService?.GetPaperCatalog(printerName) ?? PrinterPaperCatalog.Empty).KeepContext();

            // A newer reload began while the catalog loaded; its result replaces this one.
            if (requestId != _paperSizesRequestId)
                return;

            // With no saved entry settings stays null, and each lookup below falls back to the
            // catalog defaults.
            _paperSettings.TryGetValue(settingsKey, out PrinterPaperSettings settings);

            _isApplyingPaperSettings = true;
            try
            {
                PaperSizes.Clear();
                foreach (PaperSizeDescription paperSize in catalog.PaperSizes)
                    PaperSizes.Add(new PaperSizeItemViewModel(paperSize));

                // File destinations get the forms-dialog entry, whereas printers get a custom
                // entry only from a saved custom paper.
                if (!canUseDriver)
                    PaperSizes.Add(_customSizeItem);

                // Saved custom paper and driver settings apply only to printers, and the custom
                // paper only when it has a size.
                _customPaper = canUseDriver && settings?.CustomPaper?.HasSize == true ? settings.CustomPaper : null;
                _driverSettings = canUseDriver ? settings?.DriverSettings : null;
                if (_customPaper != null)
                    PaperSizes.Add(CreateCustomPaperSize(_customPaper));

                _paperSizesSettingsKey = settingsKey;
                // Selection order: the name preferred by the forms dialog, then the saved kind,
                // then the catalog default kind, then the first size; OfType skips the
                // forms-dialog entry.
                SelectedPaperSize = FindPaperSize(preferredPaperSizeName)
                    ?? FindPaperSize(settings?.PaperSizeKind)
                    ?? FindPaperSize(catalog.DefaultPaperSizeKind)
                    ?? PaperSizes.OfType<PaperSizeItemViewModel>().FirstOrDefault();
                SelectedOrientation = settings?.Orientation ?? catalog.DefaultOrientation;
                // Borderless printing is only offered for printers; file destinations always get
                // false.
                IsBorderless = canUseDriver && (settings?.IsBorderless ?? catalog.IsDefaultBorderless);
            }
            finally
            {
                _isApplyingPaperSettings = false;
            }

            // With the flag cleared, the loaded choices are stored under the new key and margins
            // are fetched once.
            RememberPaperSettings();
            await ReloadPageMarginsAsync().KeepContext();
        }

        /// <summary>
        /// Without a printer or paper, margins fall back to defaults for printers and to none for
        /// files, without calling the service. Every input is captured before the background call
        /// so one request never mixes old and new values.
        /// </summary>
        private async Task ReloadPageMarginsAsync()
        {
            int requestId = ++_pageMarginsRequestId;
            string printerName = SelectedDestination?.IsPrinter == true ? SelectedDestination.PrinterName : null;
            if (string.IsNullOrEmpty(printerName) || SelectedPaperSize == null)
            {
                PageMargins = SelectedDestination?.IsPrinter == true ? PrintPageLayout.DefaultMargins : PrintPageLayout.NoMargins;
                return;
            }

            var paperSize = new Size(PageWidth, PageHeight);
            PrinterCustomPaper customPaper = GetSelectedCustomPaper();
            PrintOrientations orientation = SelectedOrientation;
            bool isBorderless = IsBorderless;
            byte[] driverSettings = _driverSettings;
            int mediaType = MediaType;
            Thickness margins = await Task.Run(() =>
                _printerService?.GetPageMargins(printerName, paperSize, customPaper, orientation, isBorderless, driverSettings, 0, false, mediaType) ?? PrintPageLayout.DefaultMargins).KeepContext();
            // Only the newest margin request updates PageMargins.
            if (requestId == _pageMarginsRequestId)
                PageMargins = margins;
        }

        private PaperSizeItemViewModel FindPaperSize(int? kind)
        {
            if (kind == null)
                return null;
            // Matches on the numeric kind, so the custom entry is found with -1; a null kind
            // returns null without searching.
            return PaperSizes.OfType<PaperSizeItemViewModel>().FirstOrDefault(paperSize => paperSize.Kind == kind.Value);
        }

        /// <summary>
        /// Matches the entry name ignoring case; an empty or null name returns null.
        /// </summary>
        private PaperSizeItemViewModel FindPaperSize(string displayName)
        {
            return string.IsNullOrEmpty(displayName)
                ? null
                : PaperSizes.OfType<PaperSizeItemViewModel>().FirstOrDefault(paperSize => string.Equals(paperSize.Name, displayName, StringComparison.OrdinalIgnoreCase));
        }

        private PrinterCustomPaper GetSelectedCustomPaper()
        {
            // Kind -1 marks the custom entry; the custom paper is reported only while that entry
            // is selected.
            return SelectedPaperSize?.Kind == -1 ? _customPaper : null;
        }

        /// <summary>
        /// Custom paper dimensions are in tenths of a millimeter, so a width of 2100 becomes 210 mm
        /// through FromTenthsOfMillimeter.
        /// </summary>
        private static PaperSizeItemViewModel CreateCustomPaperSize(PrinterCustomPaper customPaper)
        {
            return new PaperSizeItemViewModel(new PaperSizeDescription(
                -1,
                "Custom".Translate(),
                PrintPageLayout.FromTenthsOfMillimeter(customPaper.Width),
                PrintPageLayout.FromTenthsOfMillimeter(customPaper.Length)));
        }

        /// <summary>
        /// Entries without a printer name are skipped, and for a repeated name the later entry
        /// wins. File destinations round-trip because their bracketed key was stored as
        /// PrinterName.
        /// </summary>
        private void FillPaperSettings(IEnumerable<PrinterPaperSettings> paperSettings)
        {
            _paperSettings.Clear();
            foreach (PrinterPaperSettings settings in paperSettings ?? Enumerable.Empty<PrinterPaperSettings>())
            {
                if (string.IsNullOrEmpty(settings?.PrinterName))
                    continue;
                _paperSettings[settings.PrinterName] = settings;
            }
        }

        /// <summary>
        /// Both sides are 0 with no paper selected, so PageWidth and PageHeight are 0 too.
        /// </summary>
        private double GetPaperLongSide()
        {
            return SelectedPaperSize == null
                ? 0
                : Math.Max(SelectedPaperSize.Width, SelectedPaperSize.Height);
        }

        private double GetPaperShortSide()
        {
            return SelectedPaperSize == null
                ? 0
                : Math.Min(SelectedPaperSize.Width, SelectedPaperSize.Height);
        }

        /// <summary>
        /// Runs for paper, orientation and borderless changes. During a bulk apply only the size
        /// properties are raised; the margin reload then happens once at the end of
        /// ReloadPaperSizesAsync.
        /// </summary>
        private void OnPaperSettingsChanged()
        {
            RaisePropertyChanged(nameof(PageWidth));
            RaisePropertyChanged(nameof(PageHeight));
            RememberPaperSettings();

            if (!_isApplyingPaperSettings)
                ReloadPageMarginsAsync().DontAwaitLogError();
        }

        /// <summary>
        /// Media type is an input of the margin lookup, so changing it refetches margins outside
        /// restore and bulk apply.
        /// </summary>
        private void OnMediaTypeChanged()
        {
            if (!_isRestoring && !_isApplyingPaperSettings)
                ReloadPageMarginsAsync().DontAwaitLogError();
        }

        /// <summary>
        /// The key check skips storing while the selected destination differs from the one the list
        /// was loaded for, which keeps the old printer's choices from landing under the new key.
        /// </summary>
        private void RememberPaperSettings()
        {
            if (_isRestoring || _isApplyingPaperSettings || SelectedPaperSize == null)
                return;

            string settingsKey = GetPaperSettingsKey(SelectedDestination);
            if (!string.Equals(settingsKey, _paperSizesSettingsKey, StringComparison.OrdinalIgnoreCase))
                return;

            _paperSettings[settingsKey] = new PrinterPaperSettings(
                settingsKey,
                SelectedPaperSize.Kind,
                SelectedOrientation,
                IsBorderless,
                _customPaper,
                _driverSettings);
        }

        /// <summary>
        /// Printers use their name as key and file destinations their bracketed enum name, for
        /// example "&lt;File_Pdf&gt;"; a null destination gives an empty key.
        /// </summary>
        private static string GetPaperSettingsKey(PrintDestinationItemViewModel destination)
        {
            if (destination == null)
                return string.Empty;

            return destination.IsPrinter ? destination.PrinterName ?? string.Empty : $"<{destination.Destination}>";
        }

        private static string GetPaperCatalogPrinterName(PrintDestinationItemViewModel destination)
        {
            return destination?.IsPrinter == true ? destination.PrinterName ?? string.Empty : string.Empty;
        }

        private bool OpenPrinterSettingsCommandCanExecute() => IsPrinterSelected;

        /// <summary>
        /// Media type is passed by reference so the dialog can change it; a null result leaves
        /// everything unchanged. The explicit remember and margin reload also cover a change only
        /// to driver settings, which raises no property change.
        /// </summary>
        private void OpenPrinterSettingsCommandExecute()
        {
            int selectedMediaType = MediaType;
            PrinterPaperSettings settings = _printerService?.EditPrinterSettings(SelectedDestination?.PrinterName, SelectedPaperSize?.Kind ?? 0, _customPaper, SelectedOrientation, IsBorderless, _driverSettings, ref selectedMediaType);
            if (settings == null)
                return;

            _driverSettings = settings.DriverSettings;
            if (settings.CustomPaper != null)
                SelectCustomPaperSize(settings.CustomPaper);
            else
                SelectedPaperSize = FindPaperSize(settings.PaperSizeKind) ?? SelectedPaperSize;
            SelectedOrientation = settings.Orientation;
            IsBorderless = settings.IsBorderless;
            RememberPaperSettings();
            ReloadPageMarginsAsync().DontAwaitLogError();

            // Listeners are told about the media type only when the dialog left a positive value.
            if (selectedMediaType > 0)
                MediaTypeEdited?.Invoke(selectedMediaType);
        }

        /// <summary>
        /// The new entry takes the old custom entry's position, or goes at the end, and is selected
        /// before the old one is removed, so the list order is kept.
        /// </summary>
        private void SelectCustomPaperSize(PrinterCustomPaper customPaper)
        {
            PaperSizeItemViewModel existingCustomPaperSize = FindPaperSize(-1);
            var customPaperSize = CreateCustomPaperSize(customPaper);

            _customPaper = customPaper;
            PaperSizes.Insert(existingCustomPaperSize == null ? PaperSizes.Count : PaperSizes.IndexOf(existingCustomPaperSize), customPaperSize);
            SelectedPaperSize = customPaperSize;

            if (existingCustomPaperSize != null)
                PaperSizes.Remove(existingCustomPaperSize);
        }

        /// <summary>
        /// Cancels any dialog still open and disposes its own source when the method ends. Known
        /// sizes are snapshotted by display name, first per name, before the dialog so added or
        /// resized forms can be detected. The field is cleared only if no newer edit has replaced
        /// it.
        /// </summary>
        private async Task EditPaperFormsAsync()
        {
            _paperFormsCancellation?.Cancel();
            using var cancellation = new CancellationTokenSource();
            _paperFormsCancellation = cancellation;

            PrintDestinationItemViewModel destination = SelectedDestination;
            Dictionary<string, PaperSizeDescription> knownPaperSizes = PaperSizes.OfType<PaperSizeItemViewModel>()
                .Select(item => item.PaperSize)
                .GroupBy(paperSize => paperSize.DisplayName, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(group => group.Key, group => group.First(), StringComparer.OrdinalIgnoreCase);

            if (_printerService != null)
            {
                await _printerService.ShowPaperFormsDialogAsync(
                    SelectConfirmedPaperSize,
                    () => TrySelectChangedPaperSizeAsync(destination, knownPaperSizes, cancellation.Token),
                    cancellation.Token).KeepContext();
            }

            if (ReferenceEquals(_paperFormsCancellation, cancellation))
                _paperFormsCancellation = null;
        }

        private void SelectConfirmedPaperSize(string formName)
        {
            PaperSizeItemViewModel paperSize = FindPaperSize(formName);
            if (paperSize != null)
                SelectedPaperSize = paperSize;
        }

        /// <summary>
        /// Returns true at once when cancelled or when the user has switched destination. Otherwise
        /// it loads the catalog with an empty printer name and returns false if no form was added
        /// or resized. The checks repeat after the await, since the destination may change
        /// meanwhile; on a match it reloads with that form preselected.
        /// </summary>
        private async Task<bool> TrySelectChangedPaperSizeAsync(PrintDestinationItemViewModel destination, IReadOnlyDictionary<string, PaperSizeDescription> knownPaperSizes, CancellationToken token)
        {
            string settingsKey = GetPaperSettingsKey(destination);
            if (token.IsCancellationRequested || !string.Equals(settingsKey, GetPaperSettingsKey(SelectedDestination), StringComparison.OrdinalIgnoreCase))
                return true;

            PaperSizeDescription changedPaperSize = (await Task.Run(() => _printerService.GetPaperCatalog(string.Empty), CancellationToken.None).KeepContext())
                .PaperSizes
                .FirstOrDefault(paperSize => IsAddedOrResized(paperSize, knownPaperSizes));

            // Do not select removed forms or reload settings from a different printer.
            if (changedPaperSize == null)
                return false;

            if (token.IsCancellationRequested || !string.Equals(settingsKey, GetPaperSettingsKey(SelectedDestination), StringComparison.OrdinalIgnoreCase))
                return true;
            await ReloadPaperSizesAsync(changedPaperSize.DisplayName).KeepContext();
            return true;
        }

        /// <summary>
        /// With a known "Label" of 100 x 50, a catalog "Label" of 100 x 50.005 is unchanged, 100 x
        /// 52 is resized, and an unknown "Ticket" counts as added.
        /// </summary>
        private static bool IsAddedOrResized(PaperSizeDescription paperSize, IReadOnlyDictionary<string, PaperSizeDescription> knownPaperSizes)
        {
            return !knownPaperSizes.TryGetValue(paperSize.DisplayName, out PaperSizeDescription knownPaperSize)
                || Math.Abs(knownPaperSize.Width - paperSize.Width) > PaperSizeTolerance
                || Math.Abs(knownPaperSize.Height - paperSize.Height) > PaperSizeTolerance;
        }

        /// <summary>
        /// Raised after the printer settings dialog returns settings with a positive media type.
        /// </summary>
        public event Action<int> MediaTypeEdited;
    }
}
