/*
 * Shared outcome of history parsing: a success flag, an error code and error text.
 */
using Common.Infrastructure.Enums;

namespace Common.Core.Interfaces.History
{
	public interface IHistoryParseResult
	{
		bool IsSuccess { get; }
		DocumentErrorsEnum ErrorCode { get; }
		string ErrorInfo { get; }
	}
}
