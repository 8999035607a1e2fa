/*
 * Operation that passes a radial-gradient setting and a preview flag to the processing manager's
 * ApplyRadialGradient.
 */
using Common.Core.Interfaces;
using MiplWrapper;


namespace Common.Core.Operations.Brush
{
    internal class ApplyRadialGradientOperation : ProcessingOperation
    {
        #region properties 

        bool IsPreview { get; set; }

        MiplWrapper.RadialGradientSettingWrapper Setting { get; set; }

        #endregion

        #region constructor

        public ApplyRadialGradientOperation(RadialGradientSettingWrapper setting, bool isPreview)
        {
            // Copies aspect ratio, center, invert flag, inner and outer radius, and rotation into
            // a new wrapper, so later reassignments on the caller's object do not reach this
            // operation.
            Setting = new RadialGradientSettingWrapper
            {
                AxesAspectRatio = setting.AxesAspectRatio,
                CenterPoint = setting.CenterPoint,
                DoInvert = setting.DoInvert,
                InnerRadius = setting.InnerRadius,
                OuterRadius = setting.OuterRadius,
                RotationRadians = setting.RotationRadians
            };
            IsPreview = isPreview;
        }

        #endregion

        #region public 

        public override void Execute(IProcessingExtended processingManager)
        {
            // A null manager makes this a no-op.
            processingManager?.ApplyRadialGradient(Setting, IsPreview);
        }

        #endregion
    }
}
