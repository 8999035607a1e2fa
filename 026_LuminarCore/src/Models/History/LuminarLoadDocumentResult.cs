using Common.Core.Interfaces.History;
using Common.Infrastructure.Enums;
using Luminar.Core.Documents;
using System;

namespace Luminar.Core.Models.History
{
    /// <summary>
    /// Class used to represent the loaded document
    /// </summary>
    public class LuminarLoadDocumentResult : ILoadDocumentResult<ILuminarImageDocument>, IHistoryParseResult
    {
        /// <summary>
        /// Construct result for loaded document
        /// </summary>
        /// <param name="success">indicates if load succeeded</param>
        /// <param name="errorCode">error code of load operation</param>
        /// <param name="errorInfo">error info for load operation</param>
        /// <param name="document">loaded document</param>
        public LuminarLoadDocumentResult(bool success, DocumentErrorsEnum errorCode, string errorInfo, ILuminarImageDocument document)
        {
            // Values are stored as given with no cross-check, so IsSuccess, ErrorCode and Document
            // can disagree; callers should test IsSuccess before using Document, which a failed
            // load may leave null.
            IsSuccess = success;
            ErrorCode = errorCode;
            ErrorInfo = errorInfo;
            // Exception is not set here; it stays null until assigned after construction and is
            // the only member that can change.
            Document = document;
        }
        /// <summary>
        /// Indicates if load succeeded
        /// </summary>
        public bool IsSuccess { get; }
        /// <summary>
        /// Error code of load operation
        /// </summary>
        public DocumentErrorsEnum ErrorCode { get; }
        /// <summary>
        /// Error info for load operation
        /// </summary>
        public string ErrorInfo { get; }
        /// <summary>
        /// The corresponding document
        /// </summary>
        public ILuminarImageDocument Document { get; }
        /// <summary>
        /// Gets or sets the exception that occurred during loading the document.
        /// </summary>
        public Exception Exception { get; set; }
    }
}
