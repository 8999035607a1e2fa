using Common.ImageProcessing.Primitives;

namespace Common.Core
{
    /// <summary>
    /// A clone and stamp step that the local history has moved to, with the source and target
    /// points it had.
    /// </summary>
    public class CloneAndStampHistoryStepEventArgs : LocalHistoryStepEventArgs
    {
        public CloneAndStampHistoryStepEventArgs(Offset clonePoint, Offset stampPoint)
        {
            ClonePoint = clonePoint;
            StampPoint = stampPoint;
        }

        public Offset ClonePoint { get; }

        public Offset StampPoint { get; }
    }
}
