/*
 * Connects survey web page callbacks to the app. Each handler may record an outcome in the DAM
 * settings and then raises Close on the dispatcher. For completed feedback, Success is raised
 * before Close.
 */
using System;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Settings;

namespace Luminar.DAM.Core.Managers;

public class SurveyWebClient : ISurveyWebClient
{
    private readonly IDispatcher _dispatcher;
    private readonly IDAMSettings _damSettings;

    public event Action Close;
    public event Action Success;

    public SurveyWebClient(IDispatcher dispatcher, IDAMSettings damSettings)
    {
        _dispatcher = dispatcher;
        _damSettings = damSettings;
    }

    #region ISurveyWebClient

    public void HandleClose(string param)
    {
        CloseWeb();
    }

    public void HandleSkip(string param)
    {
        // Every handler ignores its param argument. Only the settings flag and the raised events
        // matter.
        _damSettings.IsSurveySkipped = true;
        CloseWeb();
    }

    public void HandleSuccessfulFeedback(string param)
    {
        _damSettings.IsSurveyCompleted = true;
        _dispatcher.Invoke(() => Success?.Invoke());
        CloseWeb();
    }

    #endregion

    #region Private Methods

    private void CloseWeb()
    {
        _dispatcher.Invoke(() => Close?.Invoke());
    }

    #endregion
}
