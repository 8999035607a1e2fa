/*
 * Operation that passes brush opacity, radius and softness to the processing manager's
 * SetBrushSetting, or does nothing when the manager is null.
 */
using Common.Core.Interfaces;
using MiplWrapper;


namespace Common.Core.Operations.Brush
{
    internal class SetBrushSettingOperation : ProcessingOperation
    {
        #region properties 

        BrushSettingWrapper Setting { get; set; }

        #endregion

        #region constructor

        public SetBrushSettingOperation(BrushSettingWrapper setting)
        {
            // A new wrapper holds the three values, so later reassignments on the caller's object
            // do not reach this operation.
            Setting = new BrushSettingWrapper
            {
                Opacity = setting.Opacity,
                Radius = setting.Radius,
                Softness = setting.Softness
            };
        }

        #endregion

        #region public 

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager?.SetBrushSetting(Setting);
        }

        #endregion
    }
}
