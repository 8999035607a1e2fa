using System;
using System.Collections.Generic;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.Web.Helpers;
using Luminar.DAM.Core.Enums;
using Luminar.GuidedTutorial.Models;
using Luminar.GuidedTutorial.Models.Enums;
using Luminar.GuidedTutorial.Services;
using Prism.Commands;

namespace Luminar.GuidedTutorial.ViewModels;

/// <summary>
/// Gallery card exposing the model's fields for filtering and sorting, and opening the tutorial.
/// </summary>
public class GuidedTutorialCardViewModel : GuidedTutorialViewModelBase
{
    private readonly IGuidedTutorialStateService _guidedTutorialStateService;
    private readonly IGuidedTutorialLauncher _launcher;

    /// <summary>
    /// Shows only the first genre; empty when the list is null or empty.
    /// </summary>
    public string GenreDisplay =>
        Model.Genre?.Count > 0 ? Model.Genre[0].ToString().Translate() : string.Empty;

    internal string TutorialId => Model.TutorialId;

    internal LevelEnum Level => Model.Level;

    /// <summary>
    /// Null lists are exposed as empty so filters can enumerate without null checks.
    /// </summary>
    internal IReadOnlyList<TopicEnum> Topics => Model.Topics ?? new List<TopicEnum>();

    internal IReadOnlyList<string> Tools => Model.Tools ?? new List<string>();

    internal DateTimeOffset AddedAt => Model.AddedAt;

    internal string Title => Model.Title;

    /// <summary>
    /// Read from the state service on every access; RefreshState must be called to update bindings
    /// after the state changes.
    /// </summary>
    internal TutorialStateEnum State => _guidedTutorialStateService.GetState(Model.TutorialId);

    public bool IsCompleted => State == TutorialStateEnum.ChecklistCompleted;

    public DelegateCommand OpenCommand { get; }

    public GuidedTutorialCardViewModel(GuidedTutorialModel model, IGuidedTutorialStateService guidedTutorialStateService, IGuidedTutorialLauncher launcher)
        : base(model)
    {
        _guidedTutorialStateService = guidedTutorialStateService;
        _launcher = launcher;

        OpenCommand = new DelegateCommand(OnOpenExecute);
    }

    internal void RefreshState() => RaisePropertyChanged(nameof(IsCompleted));

    private void OnOpenExecute()
    {
        Analytics.Send(AnalyticsEventsEnum.ScreenView, $"Tutorial Card — {Model.OriginalName}");

        _launcher.Open(Model);
    }
}
