using System;

namespace Common.Web.Interfaces
{
    /// <summary>
    /// The questionnaire page's calls back; it closes itself.
    /// </summary>
    public interface IQuestionnaireWebClient
    {
        event Action Close;

        void HandleClose(string param);
    }
}
