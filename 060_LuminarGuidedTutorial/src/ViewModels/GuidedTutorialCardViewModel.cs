/*
 * Wraps one tutorial model as a gallery card, exposing its metadata for sorting and filtering, a
 * completion flag read from the state service, and the path of a preview image. Completion is not
 * observed: the owner calls RefreshState to raise IsCompleted again after the service's state
 * changes. Preview loading is asynchronous and can be repeated per scale, with cancellation and an
 * optional forced reload. Opening a card sends a screen-view analytics event and then hands the
 * model to the launcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.Web.Helpers;
using Luminar.DAM.Core.Enums;
using Luminar.GuidedTutorial.Models;
using Luminar.GuidedTutorial.Models.Enums;
using Luminar.GuidedTutorial.Services;
using Prism.Commands;

namespace Luminar.GuidedTutorial.ViewModels;

public class GuidedTutorialCardViewModel : GuidedTutorialViewModelBase
{
    private readonly IGuidedTutorialStateService _guidedTutorialStateService;
    private readonly IGuidedTutorialLauncher _launcher;
    private string _preview;
    /// <summary>
    /// Holds the scale requested at the last successful load, which can differ from the scale of
    /// the preview actually chosen.
    /// </summary>
    private PreviewScaleEnum _previewScale;

    /// <summary>
    /// Only the first genre is shown, translated; a missing or empty genre list gives an empty
    /// string.
    /// </summary>
    public string GenreDisplay =>
        Model.Genre?.Count > 0 ? Model.Genre[0].ToString().Translate() : string.Empty;

    internal string TutorialId => Model.TutorialId;

    internal LevelEnum Level => Model.Level;

    /// <summary>
    /// Missing lists read as empty, so callers can enumerate them without null checks.
    /// </summary>
    internal IReadOnlyList<TopicEnum> Topics => Model.Topics ?? new List<TopicEnum>();

    internal IReadOnlyList<string> Tools => Model.Tools ?? new List<string>();

    internal DateTimeOffset AddedAt => Model.AddedAt;

    internal string Title => Model.Title;

    /// <summary>
    /// Asked of the service on each read, so bindings see a new value only after RefreshState
    /// raises IsCompleted.
    /// </summary>
    internal TutorialStateEnum State => _guidedTutorialStateService.GetState(Model.TutorialId);

    public bool IsCompleted => State == TutorialStateEnum.ChecklistCompleted;

    public DelegateCommand OpenCommand { get; }

    /// <summary>
    /// The card's picture: the file of the tutorial's preview last loaded; null until one is.
    /// </summary>
    public string Preview
    {
        get => _preview;
        private set
        {
            if (SetProperty(ref _preview, value))
            {
                RaisePropertyChanged(nameof(HasPreview));
            }
        }
    }

    public bool HasPreview => Preview != null;

    public GuidedTutorialCardViewModel(GuidedTutorialModel model, IGuidedTutorialStateService guidedTutorialStateService, IGuidedTutorialLauncher launcher)
        : base(model)
    {
        _guidedTutorialStateService = guidedTutorialStateService;
        _launcher = launcher;

        OpenCommand = new DelegateCommand(OnOpenExecute);
    }

    internal void RefreshState() => RaisePropertyChanged(nameof(IsCompleted));

    /// <summary>
    /// Takes the tutorial's preview of the scale, else the one of the nearest scale it has, when
    /// its file is there. A preview already loaded for the scale is kept unless a reload is asked;
    /// a load cancelled meanwhile changes nothing.
    /// </summary>
    internal async Task LoadPreviewForScaleAsync(PreviewScaleEnum scale, CancellationToken token, bool reload)
    {
        // Candidates with an empty path are skipped and the rest are ranked by distance between
        // scales. Example: previews at scales with underlying values 1 and 4 and a request for 2
        // pick 1 (distance 1 against 2); ties keep list order because OrderBy is stable.
        PreviewModel preview = Model.Resources?.Previews?
            .Where(p => !string.IsNullOrEmpty(p.Path))
            .OrderBy(p => Math.Abs(p.Scale - scale))
            .FirstOrDefault();
        if (preview == null || Model.DirectoryPath == null || (!reload && HasPreview && _previewScale == scale))
        {
            return;
        }

        string path = Path.GetFullPath(Path.Combine(Model.DirectoryPath, preview.Path));
        // The existence check runs on the thread pool, and the token is checked only after it, so
        // a load cancelled in the meantime leaves Preview and _previewScale as they were.
        bool exists = await Task.Run(() => File.Exists(path)).ConfigureAwait(false);
        if (exists && !token.IsCancellationRequested)
        {
            _previewScale = scale;
            Preview = path;
        }
    }

    private void OnOpenExecute()
    {
        Analytics.Send(AnalyticsEventsEnum.ScreenView, $"Tutorial Card — {Model.OriginalName}");

        _launcher.Open(Model);
    }
}
