/*
 * Fetches the current survey once when constructed and shows a banner with its title and button
 * text only if one arrives. Taking the survey opens its URL, hides the banner and reports a click;
 * dismissing hides it and reports a close. Neither report is awaited, so hiding the banner never
 * waits on the service.
 */
using System;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Logics;
using Common.MVVM;
using Common.Web.DataModels;
using Luminar.DAM.Core.Interfaces;
using Prism.Commands;
using Loggers = Common.Infrastructure.Logics.Loggers;

namespace Luminar.DAM.Gallery.VIewModels;

public class SurveyBannerViewModel : ObservableItem
{
    /// <summary>
    /// Interaction names sent together with the survey Id to SendInteractionAsync.
    /// </summary>
    private const string InteractionClick = "cta_click";
    private const string InteractionClose = "close";

    private ISurveyService _surveyService;
    private DelegateCommand _takeSurveyCommand;
    private DelegateCommand _dismissCommand;
    private SurveyBannerData _currentSurvey;

    public string Title => _currentSurvey?.Title;
    public string ButtonText => _currentSurvey?.ButtonText;

    private bool _isVisible;
    public bool IsVisible
    {
        get => _isVisible;
        set => SetProperty(ref _isVisible, value);
    }

    public DelegateCommand TakeSurveyCommand =>
        _takeSurveyCommand ??= new DelegateCommand(OnTakeSurvey);

    public DelegateCommand DismissCommand =>
        _dismissCommand ??= new DelegateCommand(OnDismiss);

    public SurveyBannerViewModel(ISurveyService surveyService)
    {
        _surveyService = surveyService;
        LoadSurvey();
    }

    /// <summary>
    /// This is async void and is started from the constructor, so the banner stays hidden until the
    /// survey arrives. A failed request (offline, say) is only logged and the banner stays hidden.
    /// </summary>
    private async void LoadSurvey()
    {
        SurveyBannerData survey = null;
        try
        {
            survey = await _surveyService.GetCurrentSurveyAsync();
        }
        catch (Exception e)
        {
            Loggers.Log.Warning("Error LoadSurvey: " + e.Message);
        }
        // A null survey covers both the case of no current survey and a failed request.
        if (survey != null)
        {
            _currentSurvey = survey;
            IsVisible = true;
            // Title and ButtonText read from _currentSurvey and have no setters, so bound views
            // are told to re-read them here.
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(ButtonText));
        }
        else
        {
            IsVisible = false;
        }
    }

    private async void OnTakeSurvey()
    {
        if (_currentSurvey == null)
            return;

        try
        {
            // The URL is opened before the banner is hidden; if opening throws, the banner stays
            // visible, no click is reported and the error is only logged.
            UrlManager.OpenUrl(_currentSurvey.Url, false, false);
            IsVisible = false;
            _surveyService.SendInteractionAsync(_currentSurvey.Id, InteractionClick).DontAwaitLogError();
        }
        catch (Exception e)
        {
            Loggers.Log.Warning("Error OnTakeSurvey: " + e.Message);
        }
        
    }

    private async void OnDismiss()
    {
        if (_currentSurvey == null)
            return;

        IsVisible = false;
        _surveyService.SendInteractionAsync(_currentSurvey.Id, InteractionClose).DontAwaitLogError();
    }
}
