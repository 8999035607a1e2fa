using Common.Core.Interfaces.History;
using Common.Infrastructure.Enums;

namespace Common.Core.DataModels.History
{
    /// <summary>
    /// The outcome of restoring a history step: the position of the layer that is current after it, and whether
    /// the image's orientation changed.
    /// </summary>
    public class DeserializeHistoryStepResult : HistoryParseResult, IDeserializeHistoryStepResult
    {
        public DeserializeHistoryStepResult(DocumentErrorsEnum errorCode, string errorInfo)
            : base(errorCode, errorInfo)
        {
        }

        public int CurrentLayerPosition { get; set; }

        public bool OrientationCanged { get; set; }
    }
}
