/*
 * Carries the outcome of reading an image document: the error code and text held by the base
 * result, plus the original image path, document info, history steps, cache manager and active
 * step index. The setters are internal, so only this assembly fills them. When only the
 * constructor runs, as for a parse error, the references stay null and the index stays 0.
 */
using System.Collections.Generic;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Infrastructure.Enums;
using Common.Core.DataModels.History;

namespace Common.Core.Models.Document
{
    public class DeserializeDocumentResult : HistoryParseResult, IDeserializeDocumentResult
    {
        public DeserializeDocumentResult(DocumentErrorsEnum errorCode, string errorInfo) : base(errorCode, errorInfo)
        {
        }

        public string ImagePath
        {
            get;

            internal set;
        }

        public IDocumentInfo DocumentInfo
        {
            get;

            internal set;
        }

        public List<HistoryStepInfo> HistorySteps
        {
            get;

            internal set;
        }

        public ICacheManager CacheManager
        {
            get;

            internal set;
        }

        public int ActiveHistoryStepIndex
        {
            get;

            internal set;
        }
    }
}
