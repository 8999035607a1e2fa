using System;

namespace Common.Web.Interfaces
{
    /// <summary>
    /// The survey page's calls back: closed, skipped, or answered.
    /// </summary>
    public interface ISurveyWebClient
    {
        event Action Close;

        event Action Success;

        void HandleClose(string param);

        void HandleSkip(string param);

        void HandleSuccessfulFeedback(string param);
    }
}
