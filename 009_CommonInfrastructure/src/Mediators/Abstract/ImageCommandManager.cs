/*
 * Subclasses supply each mediator through its protected setter. The five orientation commands take
 * no argument. The three lens corrections are ParametricCommandMediator<double> and carry a double
 * whose range is not set here.
 */
using Common.Infrastructure.Mediators.Base;

namespace Common.Infrastructure.Mediators.Abstract
{
    /// <summary>
    /// The flip, rotate and lens correction command hooks; implementations assign them through the protected setters.
    /// </summary>
    public abstract class ImageCommandManager
    {
        public abstract CommandMediator RotateRight { get; protected set; }
        public abstract CommandMediator RotateLeft { get; protected set; }
        public abstract CommandMediator FlipHorizontal { get; protected set; }
        public abstract CommandMediator FlipVertical { get; protected set; }
        public abstract CommandMediator ResetFlipRotate { get; protected set; }
        public abstract ParametricCommandMediator<double> FixLensDistortion { get; protected set; }
        public abstract ParametricCommandMediator<double> RemoveChromaticAberration { get; protected set; }
        public abstract ParametricCommandMediator<double> Defringe { get; protected set; }
    }
}
