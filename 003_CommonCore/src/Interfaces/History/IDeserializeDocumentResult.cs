/*
 * Result of reading a saved document: next to the success and error fields it carries the image
 * path, document info, cache manager, history steps and active step index.
 */
using Common.Core.DataModels.History;
using Common.Infrastructure;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Models.FlipRotate;
using System.Collections.Generic;

namespace Common.Core.Interfaces.History
{
	public interface IDeserializeDocumentResult: IHistoryParseResult
	{
		string ImagePath { get; }
		IDocumentInfo DocumentInfo { get; }
		List<HistoryStepInfo> HistorySteps { get; }
		ICacheManager CacheManager { get; }
		int ActiveHistoryStepIndex { get; }
	}
}
