/*
 * Declares, as abstract properties, the command mediators for the editing modes: stepping brush
 * size, softness and opacity down and up, switching brush and erase modes, finishing each tool,
 * inverting linear and radial masks, and rotating, resetting and aspect-rotating the crop. Each
 * property has a public getter and a protected setter, so callers can only read a mediator, while
 * the derived class overrides the property and assigns it. The class defines no behaviour itself;
 * what each command does depends on the mediators the subclass supplies.
 */
using Common.Infrastructure.Mediators.Base;

namespace Common.Infrastructure.Mediators.Abstract
{
    /// <summary>
    /// Abstract, so it cannot be instantiated; a concrete subclass has to override every property
    /// below before it compiles.
    /// </summary>
    public abstract class ModesCommandManager
    {
        /// <summary>
        /// This unsuffixed pair, and the softness and opacity pairs below it, are the general brush
        /// steps. Pairs with the suffixes DnB, Erase, CnS and GenErase are separate mediators, so
        /// each mode can be bound on its own.
        /// </summary>
        public abstract CommandMediator DecreaseBrushSize { get; protected set; }
        public abstract CommandMediator IncreaseBrushSize { get; protected set; }
        
        public abstract CommandMediator DecreaseBrushSizeDnB { get; protected set; }
        public abstract CommandMediator IncreaseBrushSizeDnB { get; protected set; }

        public abstract CommandMediator DecreaseBrushSoftness { get; protected set; }
        public abstract CommandMediator IncreaseBrushSoftness { get; protected set; }

        public abstract CommandMediator DecreaseBrushOpacity { get; protected set; }
        public abstract CommandMediator IncreaseBrushOpacity { get; protected set; }

        /// <summary>
        /// Mode toggles for the brush and the erase tool; the dodge-and-burn and generative-erase
        /// tools have their own toggles further down.
        /// </summary>
        public abstract CommandMediator ChangeBrushMode { get; protected set; }
        public abstract CommandMediator ChangeEraseMode { get; protected set; }

        /// <summary>
        /// Completion commands, one per tool, together with the two mask inversions.
        /// </summary>
        public abstract CommandMediator CropDone { get; protected set; }
        public abstract CommandMediator TransformDone { get; protected set; }
        public abstract CommandMediator CloneStampDone { get; protected set; }
        public abstract CommandMediator EraseDone { get; protected set; }
        public abstract CommandMediator BrushDone { get; protected set; }
        public abstract CommandMediator RadialDone { get; protected set; }
        public abstract CommandMediator GradientDone { get; protected set; }
        public abstract CommandMediator InvertLinearMask { get; protected set; }
        public abstract CommandMediator InvertRadialMask { get; protected set; }
        public abstract CommandMediator DodgeAndBurnDone { get; protected set; }
        public abstract CommandMediator MoveDone { get; protected set; }

        public abstract CommandMediator DecreaseBrushSizeErase { get; protected set; }
        public abstract CommandMediator IncreaseBrushSizeErase { get; protected set; }

        public abstract CommandMediator DecreaseBrushSizeCnS { get; protected set; }
        public abstract CommandMediator IncreaseBrushSizeCnS { get; protected set; }
        

        public abstract CommandMediator DecreaseBrushSoftnessCnS { get; protected set; }
        public abstract CommandMediator IncreaseBrushSoftnessCnS { get; protected set; }

        /// <summary>
        /// The only mediator here that carries a value, a double.
        /// </summary>
        public abstract ParametricCommandMediator<double> CropRotate { get; protected set; }
        public abstract CommandMediator ResetCropControl { get; protected set; }

        public abstract CommandMediator ChangeDodgeBurnBrushMode { get; protected set; }

        public abstract CommandMediator CropAspectRotate { get; protected set; }

        /// <summary>
        /// The generative erase's brush size and select/deselect hooks.
        /// </summary>
        public abstract CommandMediator DecreaseBrushSizeGenErase { get; protected set; }
        public abstract CommandMediator IncreaseBrushSizeGenErase { get; protected set; }
        /// <summary>
        /// Separate from ChangeBrushMode and ChangeEraseMode, so this toggle is bound independently
        /// of them.
        /// </summary>
        public abstract CommandMediator ChangeGenEraseBrushMode { get; protected set; }
    }
}
