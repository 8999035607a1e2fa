using System;
using Common.Web.DataModels;
using Luminar.DAM.Core.Interfaces;

namespace Luminar.DAM.Core.Managers;

/// <summary>
/// Keeps the onboarding questionnaire's answers. The questionnaire is a page of the account web
/// site, which is not here, so no answers arrive: none are cached and none change.
/// </summary>
public class QuestionnaireAnswersService : IQuestionnaireAnswersService
{
	public event Action<QuestionnaireAnswers> QuestionnaireChanged;

	public QuestionnaireAnswers GetCachedAnswers()
	{
		return null;
	}
}
