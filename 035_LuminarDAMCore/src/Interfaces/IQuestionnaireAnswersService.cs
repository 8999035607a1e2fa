using System;
using Common.Web.DataModels;

namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// The user's answers to the onboarding questionnaire, kept once they are given.
    /// </summary>
    public interface IQuestionnaireAnswersService
    {
        event Action<QuestionnaireAnswers> QuestionnaireChanged;

        /// <summary>
        /// The answers given, or null while there are none.
        /// </summary>
        QuestionnaireAnswers GetCachedAnswers();
    }
}
