/*
 * Raises Close synchronously on the dispatcher when a close is requested; the string parameter is
 * ignored.
 */
using System;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Logics.Loggers;
using Common.Web.Interfaces;

namespace Luminar.DAM.Core.Managers;

public class QuestionnaireWebClient : IQuestionnaireWebClient
{
	private readonly IDispatcher _dispatcher;

	public event Action Close;

	public QuestionnaireWebClient(IDispatcher dispatcher)
	{
		_dispatcher = dispatcher;
	}

	public void HandleClose(string param)
	{
		_dispatcher.Invoke(() => Close?.Invoke());
	}
}
