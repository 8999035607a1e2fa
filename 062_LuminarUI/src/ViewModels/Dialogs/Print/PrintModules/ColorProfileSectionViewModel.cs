/*
 * Drives the color-profile part of a print dialog. ReloadAsync reads installed and custom ICC
 * profiles on background threads, and for printers also the recommended profiles and the driver's
 * media-type catalog, then rebuilds the grouped Profiles list and restores a preferred selection.
 * Each selection change recomputes the media-type picker. Choosing a recommended profile whose
 * file is missing starts a download with retry dialogs, and falls back to the last usable profile
 * on failure. Per-profile media choices are kept in a path-keyed dictionary that RestoreFromAsync
 * fills from PrintParameters and ApplyTo writes back. Callers can await
 * WaitForSelectedProfileAsync to observe a pending download.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Threading;
using Common.Files.Print;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels.Dialogs;
using Common.Infrastructure.DataModels.Print.Enums;
using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.UI.DataModels;
using Common.Infrastructure.MenuItems;
using Common.Web.Helpers;
using Luminar.UI.DataModels.Print;
using Luminar.UI.Dialogs;
using Luminar.UI.Interfaces;
using Microsoft.Win32;
using Prism.Commands;

namespace Luminar.UI.ViewModels.Dialogs.Print.PrintModules;

public class ColorProfileSectionViewModel : ObservableItem
{
    /// <summary>
    /// Mixes ColorProfileItemViewModel entries with the two NotSelectableMenuItem action entries,
    /// so code that needs real profiles filters through GetProfileItems.
    /// </summary>
    public ObservableCollection<ICommonMenuItem> Profiles { get; } = new();

    /// <summary>
    /// Key is the driver's media type id and value its display name; a key of 0 is treated
    /// everywhere as "no media type".
    /// </summary>
    public ObservableCollection<KeyValuePair<int, string>> MediaTypes { get; } = new();

    public ObservableCollection<KeyValuePair<PrintRenderingIntents, string>> RenderingIntents { get; }

    public string RenderingIntentHint { get; }

    public string SoftProofingHint { get; }

    public ColorProfileItemViewModel? SelectedProfile
    {
        get => _selectedProfile;
        set => SetProperty(ref _selectedProfile, value, OnSelectedProfileChanged);
    }

    public int SelectedMediaType
    {
        get => _selectedMediaType;
        set => SetProperty(ref _selectedMediaType, value, OnSelectedMediaTypeChanged);
    }

    /// <summary>
    /// Not raised on its own; UpdateMediaTypeSelection raises it after selection or catalog
    /// changes.
    /// </summary>
    public bool IsMediaTypeVisible => IsCustomProfileSelected && MediaTypes.Count > 0;

    public int EffectiveMediaType
    {
        get
        {
            if (IsMediaTypeVisible)
            {
                return SelectedMediaType;
            }

            // For a recommended profile on a printer, the media is looked up by normalized name,
            // so "Premium Glossy" matches "premium-glossy"; an unmatched name yields key 0 from
            // the default pair.
            return _isPrinterDestination && (SelectedProfile?.IsRecommended ?? false)
                ? FindMediaTypeByName(SelectedProfile!.RecommendedProfile!.Media)
                : 0;
        }
    }

    /// <summary>
    /// The null check on SelectedProfile.IsRecommended is covered because IsColorManaged evaluates
    /// false for a null selection and &amp;&amp; short-circuits.
    /// </summary>
    private bool IsCustomProfileSelected => _isPrinterDestination
                                            && (SelectedProfile?.IsColorManaged ?? false)
                                            && !SelectedProfile.IsRecommended;

    /// <summary>
    /// Offered in place of the printer-managed entry when the destination is not a printer; the
    /// labels are not translated.
    /// </summary>
    private static readonly IReadOnlyList<KeyValuePair<PrintWorkingSpaces, string>> WorkingSpaces = new[]
    {
        new KeyValuePair<PrintWorkingSpaces, string>(PrintWorkingSpaces.sRGB, "sRGB"),
        new KeyValuePair<PrintWorkingSpaces, string>(PrintWorkingSpaces.DisplayP3, "Display P3"),
        new KeyValuePair<PrintWorkingSpaces, string>(PrintWorkingSpaces.AdobeRgb, "Adobe RGB"),
        new KeyValuePair<PrintWorkingSpaces, string>(PrintWorkingSpaces.ProPhotoRgb, "ProPhoto RGB")
    };
    private const string ProfileFilter = "*.icc;*.icm";

    private readonly IColorProfileService _colorProfileService;
    private readonly IPrinterService _printerService;
    private readonly IDispatcher _dispatcher;
    private readonly IDialogCreator? _dialogCreator;

    private readonly NotSelectableMenuItem _importProfileItem;
    private readonly NotSelectableMenuItem _showCustomProfilesItem;

    /// <summary>
    /// Also used by reference in FillProfiles to flag which listed profiles are custom.
    /// </summary>
    private readonly List<IccProfileDescription> _customProfiles = [];
    /// <summary>
    /// Case-insensitive to agree with IsSamePath, so paths differing only in case share one saved
    /// choice.
    /// </summary>
    private readonly Dictionary<string, PrintProfileMediaTypeSettings> _mediaTypesByProfile = new(StringComparer.OrdinalIgnoreCase);

    private IReadOnlyList<IccProfileDescription> _installedProfiles = Array.Empty<IccProfileDescription>();
    private RecommendedPrinterProfiles? _recommendedProfiles;
    private bool _isPrinterDestination;
    private PrintDestinations _destination;
    private string? _printerModel;
    /// <summary>
    /// Set while media types are changed from code so OnSelectedMediaTypeChanged does not record
    /// them as user choices.
    /// </summary>
    private bool _isApplyingMediaType;
    /// <summary>
    /// Set while ApplyProfile runs, which makes OnSelectedProfileChanged treat the change as
    /// programmatic and skip analytics.
    /// </summary>
    private bool _isApplyingProfile;
    private ColorProfileItemViewModel? _selectedProfile;
    private int _selectedMediaType;
    private PrinterMediaTypeCatalog _mediaTypeCatalog = PrinterMediaTypeCatalog.Empty;
    /// <summary>
    /// Target for reverting the selection when a recommended-profile download fails.
    /// </summary>
    private ColorProfileItemViewModel? _lastAvailableProfile;
    /// <summary>
    /// Starts completed so WaitForSelectedProfileAsync returns at once when no download was ever
    /// started.
    /// </summary>
    private Task _profileDownloadTask = Task.CompletedTask;
    private CancellationTokenSource? _profileDownloadCancellation;
    private PrintRenderingIntents _selectedRenderingIntent;
    private bool _isSoftProofingEnabled;
    /// <summary>
    /// Incremented by every reload; a reload whose captured id no longer matches drops its results.
    /// </summary>
    private int _profilesRequestId;
    private string _recommendedProfilesHeader = string.Empty;

    /// <summary>
    /// Header above the "recommended for" profile group — empty when nothing was recommended for the printer.
    /// </summary>
    public string RecommendedProfilesHeader
    {
        get => _recommendedProfilesHeader;
        private set => SetProperty(ref _recommendedProfilesHeader, value);
    }

    /// <summary>
    /// Whether the print should be rendered through the exported ICC profile.
    /// </summary>
    public bool IsColorManaged => SelectedProfile?.IsColorManaged ?? false;

    public PrintRenderingIntents SelectedRenderingIntent
    {
        get => _selectedRenderingIntent;
        set => SetProperty(ref _selectedRenderingIntent, value);
    }

    /// <summary>
    /// Whether the print preview should simulate the paper colors from the selected profile.
    /// </summary>
    public bool IsSoftProofingEnabled
    {
        get => _isSoftProofingEnabled;
        set
        {
            // Analytics fire only when SetProperty reports a change; RestoreFromAsync writes the
            // field directly to avoid sending them for restored state.
            if (SetProperty(ref _isSoftProofingEnabled, value))
            {
                PrintAnalytics.SendSoftProofingToggle(value);
            }
        }
    }

    public ColorProfileSectionViewModel(
        IColorProfileService colorProfileService,
        IPrinterService printerService,
        IDispatcher dispatcher,
        IDialogCreator dialogCreator)
    {
        _colorProfileService = colorProfileService;
        _printerService = printerService;
        _dispatcher = dispatcher;
        _dialogCreator = dialogCreator;

        _importProfileItem = new NotSelectableMenuItem("Import ICC Profile...".Translate(), () =>
        {
            // Queued on the dispatcher instead of run inside the menu callback; failures are
            // logged rather than thrown.
            _dispatcher.BeginInvoke(() => ImportProfileAsync().DontAwaitLogError(), DispatcherPriority.Normal);
        });
        _showCustomProfilesItem = new NotSelectableMenuItem(
            ColorProfileGroups.Actions,
            "Show Custom ICC Profiles...".Translate(),
            new DelegateCommand(ShowCustomProfiles));

        // Groups the default view of Profiles by each item's ItemData value, which is how the
        // Primary, Profiles and Actions sections appear separately.
        CollectionViewSource.GetDefaultView(Profiles)?.GroupDescriptions?.Add(
            new PropertyGroupDescription(nameof(NotSelectableMenuItem.ItemData)));

        RenderingIntents = new ObservableCollection<KeyValuePair<PrintRenderingIntents, string>>
        {
            KeyValuePair.Create(PrintRenderingIntents.Perceptual, "Perceptual".Translate()),
            KeyValuePair.Create(PrintRenderingIntents.Relative, "Relative".Translate())
        };
        RenderingIntentHint = string.Join(Environment.NewLine,
            "Perceptual — keeps detail in your most intense colors, shifting the rest slightly.".Translate(),
            "Relative — keeps your colors exact, flattening the few your printer can't reach.".Translate());
        SoftProofingHint = "Shows how your photo will look once printed on the paper you picked, so you can fix the colors before you print.".Translate();
    }

    /// <summary>
    /// Restores the last-used color profile, falling back to the default selection.
    /// </summary>
    public async Task RestoreFromAsync(PrintParameters? parameters, PrintDestinationItemViewModel? destination)
    {
        // Missing parameters fall back to Perceptual, soft proofing off, no saved media choices
        // and the Off profile kind.
        SelectedRenderingIntent = parameters?.RenderingIntent ?? PrintRenderingIntents.Perceptual;
        SetProperty(ref _isSoftProofingEnabled, parameters?.IsSoftProofingEnabled ?? false, nameof(IsSoftProofingEnabled));
        // Filled before the reload so GetInitialMediaType can already find the saved choice for
        // the restored profile.
        FillMediaTypeSettings(parameters?.MediaTypesByProfile);
        await ReloadAsync(destination, parameters?.ColorProfileKind ?? PrintColorProfileKinds.Off,
            parameters?.WorkingSpace ?? PrintWorkingSpaces.sRGB, parameters?.IccProfilePath).KeepContext();
    }

    /// <summary>
    /// Reacts to the frequently changing destination — pulls fresh profiles from the destination's driver.
    /// </summary>
    public async Task ReloadAsync(PrintDestinationItemViewModel? destination)
    {
        // Uses the current selection as the preference; a working-space selection has no match on
        // a printer destination, so the first profile item is chosen instead.
        await ReloadAsync(destination, SelectedProfile?.Kind ?? PrintColorProfileKinds.Off,
            SelectedProfile?.WorkingSpace ?? PrintWorkingSpaces.sRGB,
            SelectedProfile?.ProfilePath).KeepContext();
    }

    /// <summary>
    /// Applies the selected color profile to print parameters.
    /// </summary>
    public void ApplyTo(PrintParameters? parameters)
    {
        if (parameters is null)
        {
            return;
        }

        // Without a selection the parameters get Off, sRGB and an empty path.
        parameters.ColorProfileKind = SelectedProfile?.Kind ?? PrintColorProfileKinds.Off;
        parameters.WorkingSpace = SelectedProfile?.WorkingSpace ?? PrintWorkingSpaces.sRGB;
        parameters.IccProfilePath = SelectedProfile?.ProfilePath ?? string.Empty;
        parameters.RenderingIntent = SelectedRenderingIntent;
        parameters.IsSoftProofingEnabled = IsSoftProofingEnabled;
        parameters.MediaType = EffectiveMediaType;
        // Copies each stored settings object so the parameters do not share instances with the
        // dictionary.
        parameters.MediaTypesByProfile = _mediaTypesByProfile.Values.Select(settings =>
            new PrintProfileMediaTypeSettings(settings.ProfilePath, settings.MediaType, settings.MediaTypeName)).ToList();
    }

    public void TrySelectMediaType(int mediaType)
    {
        // Ids outside the current catalog, or calls made while the picker is hidden, are ignored;
        // an accepted id is saved by OnSelectedMediaTypeChanged.
        if (IsMediaTypeVisible && HasMediaType(mediaType))
        {
            SelectedMediaType = mediaType;
        }
    }

    /// <summary>
    /// Returns the latest download task; a cancelled download completes without reverting the
    /// selection.
    /// </summary>
    public Task WaitForSelectedProfileAsync()
    {
        return _profileDownloadTask;
    }

    public void CancelProfileDownload()
    {
        // The source itself is disposed by RequestProfileDownloadAsync's using block, so here it
        // is only cancelled and forgotten.
        _profileDownloadCancellation?.Cancel();
        _profileDownloadCancellation = null;
    }

    private async Task ReloadAsync(PrintDestinationItemViewModel? destination, PrintColorProfileKinds preferredKind,
        PrintWorkingSpaces preferredWorkingSpace, string? preferredProfilePath)
    {
        // Captured before the first await so results can be checked against later reloads.
        int requestId = ++_profilesRequestId;
        bool isPrinter = destination?.IsPrinter ?? false;
        // A download for the previous list is stopped before the list is replaced.
        CancelProfileDownload();

        // The four lookups run one after another off the UI thread; recommended profiles and the
        // catalog are fetched only for printers, and null service results become empty values.
        IReadOnlyList<IccProfileDescription> installed = await Task.Run(() => _colorProfileService?.GetPrinterProfiles()
            ?? Array.Empty<IccProfileDescription>()).KeepContext();
        IReadOnlyList<IccProfileDescription> custom = await Task.Run(() => _colorProfileService?.GetCustomProfiles()
            ?? Array.Empty<IccProfileDescription>()).KeepContext();
        RecommendedPrinterProfiles? recommended = isPrinter
            ? await Task.Run(() => _colorProfileService?.GetRecommendedProfiles(destination!.DriverName!, destination.PrinterName!)).KeepContext()
            : null;
        PrinterMediaTypeCatalog mediaTypeCatalog = isPrinter
            ? await Task.Run(() => _printerService?.GetMediaTypeCatalog(destination!.PrinterName!) ?? PrinterMediaTypeCatalog.Empty).KeepContext()
            : PrinterMediaTypeCatalog.Empty;
        // Example: destination changes start requests 3 and 4; if request 3 finishes last, its id
        // no longer equals 4 and it returns without touching state.
        if (requestId != _profilesRequestId)
        {
            return;
        }

        _installedProfiles = installed;
        _recommendedProfiles = recommended;
        _isPrinterDestination = isPrinter;
        // A missing destination is recorded as FilePdf for analytics.
        _destination = destination?.Destination ?? PrintDestinations.FilePdf;
        _printerModel = destination?.DriverName;
        _mediaTypeCatalog = mediaTypeCatalog;
        RecommendedProfilesHeader = recommended is null
            ? string.Empty
            : string.Format("Recommended for the {0}".Translate(), recommended.PrinterName);
        _customProfiles.Clear();
        _customProfiles.AddRange(custom);
        // Both lists are rebuilt before selection so FindProfile and GetInitialMediaType search
        // the new contents.
        FillProfiles();
        FillMediaTypes();

        // Applied as programmatic, so no selection analytics are sent, though a missing
        // recommended file still starts a download.
        ApplyProfile(FindProfile(preferredKind, preferredWorkingSpace, preferredProfilePath) ?? GetProfileItems().FirstOrDefault());
        // Run again because the catalog changed even if the selection did not, and the selection
        // callback may not run when old and new values are equal.
        UpdateMediaTypeSelection();
    }

    private void FillMediaTypes()
    {
        // Guards the rebuild so any SelectedMediaType change raised while the list is cleared and
        // refilled is not saved as a user choice.
        _isApplyingMediaType = true;
        try
        {
            MediaTypes.Clear();
            foreach (var mediaType in _mediaTypeCatalog.MediaTypes)
            {
                MediaTypes.Add(mediaType);
            }
        }
        finally
        {
            _isApplyingMediaType = false;
        }
    }

    private void FillMediaTypeSettings(IEnumerable<PrintProfileMediaTypeSettings>? mediaTypes)
    {
        _mediaTypesByProfile.Clear();
        // Entries with an empty path are dropped; for duplicate paths the last entry wins.
        foreach (var settings in mediaTypes ?? Enumerable.Empty<PrintProfileMediaTypeSettings>())
        {
            if (!string.IsNullOrEmpty(settings?.ProfilePath))
            {
                _mediaTypesByProfile[settings.ProfilePath] = settings;
            }
        }
    }

    private void UpdateMediaTypeSelection()
    {
        _isApplyingMediaType = true;
        try
        {
            // Outside a custom profile on a printer the selection resets to 0.
            SelectedMediaType = IsCustomProfileSelected ? GetInitialMediaType(SelectedProfile!.ProfilePath) : 0;
        }
        finally
        {
            _isApplyingMediaType = false;
        }

        RaisePropertyChanged(nameof(IsMediaTypeVisible));
        RaisePropertyChanged(nameof(EffectiveMediaType));
    }

    /// <summary>
    /// Priority is the saved choice, then the catalog default if it is listed, then the first
    /// listed key, or 0 when MediaTypes is empty.
    /// </summary>
    private int GetInitialMediaType(string? profilePath)
    {
        int savedMediaType = FindSavedMediaType(profilePath);
        if (savedMediaType > 0)
        {
            return savedMediaType;
        }

        return HasMediaType(_mediaTypeCatalog.DefaultMediaType)
            ? _mediaTypeCatalog.DefaultMediaType
            : MediaTypes.FirstOrDefault().Key;
    }

    private int FindSavedMediaType(string? profilePath)
    {
        if (string.IsNullOrEmpty(profilePath) || !_mediaTypesByProfile.TryGetValue(profilePath, out var saved))
        {
            return 0;
        }

        // Matches on both id and normalized name. Example: saved (7, "Photo Paper Plus") while the
        // driver now lists id 9 "Photo paper plus"; the pair lookup fails and the name lookup
        // returns 9.
        var mediaType = MediaTypes.FirstOrDefault(mediaType =>
            mediaType.Key == saved.MediaType && IsSameMediaTypeName(mediaType.Value, saved.MediaTypeName));
        return mediaType.Key > 0 ? mediaType.Key : FindMediaTypeByName(saved.MediaTypeName);
    }

    private int FindMediaTypeByName(string? name)
    {
        return string.IsNullOrWhiteSpace(name)
            ? 0
            : MediaTypes.FirstOrDefault(mediaType => IsSameMediaTypeName(mediaType.Value, name)).Key;
    }

    private bool HasMediaType(int mediaType)
    {
        // Zero and negative ids are never valid.
        return mediaType > 0 && MediaTypes.Any(item => item.Key == mediaType);
    }

    private void OnSelectedMediaTypeChanged()
    {
        // Stores both id and display name so the choice can be matched again if the driver
        // renumbers its media types.
        if (!_isApplyingMediaType && IsCustomProfileSelected && HasMediaType(SelectedMediaType))
        {
            string profilePath = SelectedProfile!.ProfilePath;
            string mediaTypeName = MediaTypes.First(item => item.Key == SelectedMediaType).Value;
            _mediaTypesByProfile[profilePath] = new PrintProfileMediaTypeSettings(profilePath, SelectedMediaType, mediaTypeName);
        }

        // Raised on every change, including programmatic ones, because the effective value depends
        // on the selection.
        RaisePropertyChanged(nameof(EffectiveMediaType));
    }

    /// <summary>
    /// Builds the list in a fixed order: primary entries, the import action, installed and custom
    /// profiles sorted by current-culture name, recommended profiles for printers, then the
    /// show-folder action.
    /// </summary>
    private void FillProfiles()
    {
        Profiles.Clear();
        if (_isPrinterDestination)
        {
            Profiles.Add(ColorProfileItemViewModel.CreateManagedByPrinter(ColorProfileGroups.Primary));
        }
        else
        {
            foreach (var workingSpace in WorkingSpaces)
            {
                Profiles.Add(ColorProfileItemViewModel.CreateWorkingSpace(workingSpace.Key, workingSpace.Value,
                    ColorProfileGroups.Primary));
            }
        }

        Profiles.Add(_importProfileItem);
        foreach (var profile in _customProfiles.Concat(_installedProfiles).OrderBy(profile => profile.Name, StringComparer.CurrentCulture))
        {
            // Custom status is decided by reference membership in _customProfiles, not by path.
            Profiles.Add(ColorProfileItemViewModel.CreateProfile(profile, _customProfiles.Contains(profile),
                ColorProfileGroups.Profiles));
        }

        if (_isPrinterDestination && _recommendedProfiles is not null)
        {
            foreach (var profile in _recommendedProfiles.Profiles)
            {
                Profiles.Add(ColorProfileItemViewModel.CreateRecommendedProfile(profile));
            }
        }

        Profiles.Add(_showCustomProfilesItem);
    }

    private IEnumerable<ColorProfileItemViewModel> GetProfileItems()
    {
        return Profiles.OfType<ColorProfileItemViewModel>();
    }

    /// <summary>
    /// Off and working-space kinds match on kind and space; every other kind matches a
    /// color-managed item by case-insensitive path, so an empty path never matches.
    /// </summary>
    private ColorProfileItemViewModel? FindProfile(PrintColorProfileKinds kind, PrintWorkingSpaces workingSpace, string? profilePath)
    {
        return kind switch
        {
            PrintColorProfileKinds.Off => GetProfileItems().FirstOrDefault(profile => profile.Kind == PrintColorProfileKinds.Off),
            PrintColorProfileKinds.WorkingSpace => GetProfileItems().FirstOrDefault(profile =>
                profile.Kind == PrintColorProfileKinds.WorkingSpace && profile.WorkingSpace == workingSpace),
            _ => GetProfileItems().FirstOrDefault(profile => profile.IsColorManaged && IsSamePath(profile.ProfilePath, profilePath))
        };
    }

    private void ApplyProfile(ColorProfileItemViewModel? profile)
    {
        // The try/finally clears the flag even if a property-changed handler throws.
        _isApplyingProfile = true;
        try
        {
            SelectedProfile = profile;
        }
        finally
        {
            _isApplyingProfile = false;
        }
    }

    private void OnSelectedProfileChanged()
    {
        RaisePropertyChanged(nameof(IsColorManaged));
        // Media selection is refreshed before the download check so the picker reflects the new
        // profile immediately.
        UpdateMediaTypeSelection();

        var profile = SelectedProfile;
        bool isUserSelection = !_isApplyingProfile;
        // _lastAvailableProfile is not updated on this path, so a failed download can revert to
        // the previous usable profile; analytics wait for a successful download.
        if (profile?.IsRecommended == true && !File.Exists(profile.ProfilePath))
        {
            CancelProfileDownload();
            _profileDownloadTask = DownloadRecommendedProfileAsync(profile, isUserSelection);
            _profileDownloadTask.DontAwaitLogError();
            return;
        }

        if (profile is not null)
        {
            _lastAvailableProfile = profile;
        }

        if (isUserSelection)
        {
            SendProfileSelectAnalytics(profile);
        }
    }

    private void SendProfileSelectAnalytics(ColorProfileItemViewModel? profile)
    {
        if (profile is not null && profile.Kind != PrintColorProfileKinds.Off)
        {
            PrintAnalytics.SendIccProfileSelect(
                PrintAnalytics.GetProfileSource(profile.Kind == PrintColorProfileKinds.WorkingSpace, profile.IsCustom, profile.IsRecommended),
                profile.Name, _destination, _printerModel);
        }
    }

    /// <summary>
    /// Loops until an outcome: cancellation or a changed selection ends silently, success keeps the
    /// profile, no connection shows a dialog and reverts, and a server error reverts unless the
    /// user picks Try Again.
    /// </summary>
    private async Task DownloadRecommendedProfileAsync(ColorProfileItemViewModel profile, bool isUserSelection)
    {
        while (true)
        {
            var result = await RequestProfileDownloadAsync(profile).KeepContext();
            if (result == IccProfileDownloadResultEnum.Cancelled || SelectedProfile != profile)
            {
                return;
            }

            if (result == IccProfileDownloadResultEnum.Success)
            {
                _lastAvailableProfile = profile;
                // Re-raised so bindings read the profile again after its file appeared.
                RaisePropertyChanged(nameof(SelectedProfile));
                if (isUserSelection)
                {
                    SendProfileSelectAnalytics(profile);
                }
                return;
            }

            if (result == IccProfileDownloadResultEnum.NoConnection)
            {
                ShowNoConnectionDialog();
                break;
            }

            if (!ShowServerErrorDialog())
            {
                break;
            }
        }

        // FillProfiles creates new items, so the remembered profile may no longer be listed; then
        // the first item is used. ApplyProfile keeps this revert out of analytics.
        var profiles = GetProfileItems().ToList();
        ApplyProfile(profiles.Contains(_lastAvailableProfile!)
            ? _lastAvailableProfile
            : profiles.FirstOrDefault());
    }

    private async Task<IccProfileDownloadResultEnum> RequestProfileDownloadAsync(ColorProfileItemViewModel profile)
    {
        if (_colorProfileService is null)
        {
            // A missing service is reported as a server error, which leads to the retry dialog.
            return IccProfileDownloadResultEnum.ServerError;
        }

        using var cancellation = new CancellationTokenSource();
        try
        {
            // Published so CancelProfileDownload can cancel this request.
            _profileDownloadCancellation = cancellation;
            var result = await _colorProfileService.DownloadRecommendedProfileAsync(profile.RecommendedProfile!, cancellation.Token).KeepContext();
            // Checked after the await so a cancel that arrives once the service has returned is
            // still reported as Cancelled.
            return cancellation.IsCancellationRequested ? IccProfileDownloadResultEnum.Cancelled : result;
        }
        finally
        {
            // Cleared only if no newer download has replaced the source in the meantime.
            if (ReferenceEquals(_profileDownloadCancellation, cancellation))
            {
                _profileDownloadCancellation = null;
            }
        }
    }

    private void ShowNoConnectionDialog()
    {
        _dialogCreator?.CustomMessageBox.ShowDialog(new MessageBoxInfo(
            "Couldn't download the color profile.".Translate(),
            "Check your internet connection and try again.".Translate(),
            CustomMessageBoxButton.OK));
    }

    private bool ShowServerErrorDialog()
    {
        var messageBox = new MessageBoxInfo(string.Join(Environment.NewLine,
            "Something went wrong.".Translate(),
            "Please try again.".Translate()), string.Empty, CustomMessageBoxButton.OKCancel)
        {
            OkButtonText = "Try Again".Translate()
        };

        // True only when Try Again is chosen; without a dialog creator the result is false and the
        // loop stops.
        return _dialogCreator?.CustomMessageBox.ShowDialog(messageBox) == DialogResult.Ok;
    }

    private void ShowInvalidProfileDialog()
    {
        _dialogCreator?.CustomMessageBox.ShowDialog(new MessageBoxInfo(
            "This color profile can't be imported".Translate(),
            "This file may be damaged or isn't a valid ICC profile. Choose another one and try again.".Translate(),
            CustomMessageBoxButton.OK));
    }

    private void ShowCustomProfiles()
    {
        _colorProfileService?.ShowCustomProfilesFolder();
    }

    /// <summary>
    /// Picks a file, compares it against every listed color-managed profile on a background thread,
    /// selects the existing entry on a match, and otherwise imports, rebuilds the list and selects
    /// the new entry.
    /// </summary>
    private async Task ImportProfileAsync()
    {
        string? sourcePath = TryPickProfilePath();
        if (sourcePath is null || _colorProfileService is null)
        {
            return;
        }

        var knownProfilePaths = GetProfileItems()
            .Where(profile => profile.IsColorManaged)
            .Select(profile => profile.ProfilePath)
            .ToList();

        string? duplicatePath = await Task.Run(() => knownProfilePaths
            .FirstOrDefault(path => _colorProfileService.IsSameProfile(path, sourcePath))).KeepContext();
        if (duplicatePath is not null)
        {
            SelectImportedProfile(duplicatePath);
            return;
        }

        var imported = await Task.Run(() => _colorProfileService.TryImportProfile(sourcePath)).KeepContext();
        // A null import result is treated as an unreadable or invalid profile.
        if (imported is null)
        {
            ShowInvalidProfileDialog();
            return;
        }

        // Avoids adding the same path twice when the imported file already belongs to the custom
        // list.
        if (!_customProfiles.Any(profile => IsSamePath(profile.FilePath, imported.FilePath)))
        {
            _customProfiles.Add(imported);
        }
        FillProfiles();
        SelectImportedProfile(imported.FilePath);
    }

    private void SelectImportedProfile(string profilePath)
    {
        var profile = GetProfileItems().FirstOrDefault(item =>
            item.IsColorManaged && IsSamePath(item.ProfilePath, profilePath));
        ApplyProfile(profile);
        // Sent explicitly because ApplyProfile suppresses analytics, while an import is always a
        // user action.
        SendProfileSelectAnalytics(profile);
    }

    private static string? TryPickProfilePath()
    {
        // Combines the translated label with the extension pattern into a standard "label|pattern"
        // file filter.
        var dialog = new Dialog(FileDialogHelper.CreateLoadDialog("ICC Profiles".Translate() + $"|{ProfileFilter}"));
        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }

    private static bool IsSamePath(string? first, string? second)
    {
        // An empty or null first path never matches, so two empty paths are not treated as the
        // same profile.
        return !string.IsNullOrEmpty(first)
               && string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsSameMediaTypeName(string first, string? second)
    {
        return !string.IsNullOrWhiteSpace(first)
               && string.Equals(NormalizeMediaTypeName(first), NormalizeMediaTypeName(second),
                   StringComparison.OrdinalIgnoreCase);
    }

    private static string NormalizeMediaTypeName(string? name)
    {
        // Keeps only letters and digits, so "Glossy-Photo Paper" and "glossy photo paper" both
        // become comparable as "GlossyPhotoPaper" ignoring case.
        return new string((name ?? string.Empty).Where(char.IsLetterOrDigit).ToArray());
    }
}
