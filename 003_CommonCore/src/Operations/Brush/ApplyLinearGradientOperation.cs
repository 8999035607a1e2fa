/*
 * Operation that passes a linear-gradient setting and a preview flag to the processing manager's
 * ApplyLinearGradient.
 */
using Common.Core.Interfaces;
using MiplWrapper;


namespace Common.Core.Operations.Brush
{
    internal class ApplyLinearGradientOperation : ProcessingOperation
    {
        #region properties 

        bool IsPreview { get; set; }
        MiplWrapper.LinearGradientSettingWrapper Setting { get; set; }

#endregion

        #region constructor

        /// <summary>
        /// Copies blend distance, center, subtract flag and rotation into a new wrapper, so later
        /// reassignments on the caller's object do not reach this operation.
        /// </summary>
        public ApplyLinearGradientOperation(LinearGradientSettingWrapper setting, bool isPreview)
        {
            Setting = new LinearGradientSettingWrapper
            {
                BlendDistance = setting.BlendDistance,
                CenterPoint = setting.CenterPoint,
                DoSubtract = setting.DoSubtract,
                RotationRadians = setting.RotationRadians,
            };
            IsPreview = isPreview;
        }

        #endregion

        #region public 

        public override void Execute(IProcessingExtended processingManager)
        {
            // A null manager makes this a no-op.
            processingManager?.ApplyLinearGradient(Setting, IsPreview);
        }

        #endregion
    }
}
