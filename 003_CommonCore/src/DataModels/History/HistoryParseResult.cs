using Common.Core.Interfaces.History;
using Common.Infrastructure.Enums;

namespace Common.Core.DataModels.History
{
    /// <summary>
    /// The outcome of parsing a document or a history step: success when there is no error code.
    /// </summary>
    public class HistoryParseResult : IHistoryParseResult
    {
        public HistoryParseResult(DocumentErrorsEnum errorCode, string errorInfo)
        {
            ErrorCode = errorCode;
            ErrorInfo = errorInfo;
        }

        public bool IsSuccess => ErrorCode == DocumentErrorsEnum.NoError;

        public DocumentErrorsEnum ErrorCode { get; }

        public string ErrorInfo { get; }
    }
}
