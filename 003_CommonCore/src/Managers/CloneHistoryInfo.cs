using Common.ImageProcessing.Primitives;

namespace Common.Core.Managers
{
    /// <summary>
    /// One step of the clone and stamp tool: the stored stamps' id, the edit state the tool began
    /// from, and the source and target points.
    /// </summary>
    public class CloneHistoryInfo
    {
        public CloneHistoryInfo(string cloneAndStampId, string editStateId, Offset clonePoint, Offset stampPoint)
        {
            CloneAndStampId = cloneAndStampId;
            EditStateId = editStateId;
            ClonePoint = clonePoint;
            StampPoint = stampPoint;
        }

        public string CloneAndStampId { get; }

        public string EditStateId { get; }

        public Offset ClonePoint { get; }

        public Offset StampPoint { get; }
    }
}
