/*
 * Backs the end-of-tutorial popup, where the user can like or dislike the result, save the
 * settings as a preset once, and finish. Like and dislike exclude each other, and each click sends
 * a rating analytics event; finishing with neither sends a skip event before the finish callback
 * runs. Saving sets a flag that both disables the save command and switches its button text.
 */
using System;
using Luminar.Core.Interfaces.Tutorial;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.Web.Helpers;
using Luminar.GuidedTutorial.Models;
using Prism.Commands;

namespace Luminar.GuidedTutorial.ViewModels;

public class GuidedTutorialFeedbackViewModel : GuidedTutorialPopupViewModel
{
    private readonly GuidedTutorialModel _model;
    private readonly IGuidedTutorialFeedbackActions _actions;
    private readonly Action? _onFinish;

    private bool _isLiked;
    private bool _isDisliked;
    private bool _isPresetSaved;

    public override double PopupWidth => 360;
    public string Title => "Nice work!\\nThat looks amazing.".Translate();
    public string Question => "How was your experience?".Translate();

    public string FinishButtonText => "Finish".Translate();

    public string SaveAsPresetButtonText => _isPresetSaved
        ? "Preset Saved!".Translate()
        : "Save as preset".Translate();

    /// <summary>
    /// Asked of the actions on each read; the command re-reads it only when RaiseCanExecuteChanged
    /// is called.
    /// </summary>
    public bool CanSaveAsPreset => _actions.CanSaveAsPreset();

    public bool IsLiked
    {
        get => _isLiked;
        private set => SetProperty(ref _isLiked, value);
    }

    public bool IsDisliked
    {
        get => _isDisliked;
        private set => SetProperty(ref _isDisliked, value);
    }

    public bool IsPresetSaved
    {
        get => _isPresetSaved;
        private set => SetProperty(ref _isPresetSaved, value);
    }

    public DelegateCommand LikeCommand { get; }
    public DelegateCommand DislikeCommand { get; }
    public DelegateCommand SaveAsPresetCommand { get; }
    public DelegateCommand FinishCommand { get; }

    public GuidedTutorialFeedbackViewModel(GuidedTutorialModel model, IGuidedTutorialFeedbackActions actions, Action? onFinish)
    {
        _model = model;
        _actions = actions;
        _onFinish = onFinish;

        LikeCommand = new DelegateCommand(OnLike);
        DislikeCommand = new DelegateCommand(OnDislike);
        // The save command stays disabled after one save, or whenever the actions report that
        // saving is not possible.
        SaveAsPresetCommand = new DelegateCommand(OnSaveAsPreset, () => !_isPresetSaved && CanSaveAsPreset);
        FinishCommand = new DelegateCommand(OnFinish);
    }

    private void OnLike()
    {
        IsLiked = true;
        IsDisliked = false;

        Analytics.Send(AnalyticsEventsEnum.Rating, $"{_model.OriginalName} — Like");
    }

    private void OnDislike()
    {
        IsDisliked = true;
        IsLiked = false;

        Analytics.Send(AnalyticsEventsEnum.Rating, $"{_model.OriginalName} — Dislike");
    }

    private void OnSaveAsPreset()
    {
        // The preset is named after the tutorial's title; RaiseCanExecuteChanged then makes the
        // button query the command again and disable itself.
        _actions.SaveAsPreset(_model.Title);
        IsPresetSaved = true;
        SaveAsPresetCommand.RaiseCanExecuteChanged();
        RaisePropertyChanged(nameof(SaveAsPresetButtonText));
    }

    private void OnFinish()
    {
        // Clicking like and then dislike sends two rating events and no skip event.
        if (!IsLiked && !IsDisliked)
            Analytics.Send(AnalyticsEventsEnum.SkipRating, _model.OriginalName);

        _onFinish?.Invoke();
    }
}
