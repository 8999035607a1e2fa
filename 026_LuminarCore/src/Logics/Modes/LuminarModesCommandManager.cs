/*
 * Supplies the editing-mode commands: brush size, softness and opacity steps, brush and erase mode
 * changes, one completion command per tool, mask inversions and crop controls. Every one is a
 * plain CommandMediator except CropRotate, which is a ParametricCommandMediator<double>. None of
 * them takes a container. Each field stays null until its property is first read, then holds the
 * created instance for all later reads.
 */
using System.Resources;
using Common.Plugin.Containers;

using Common.Infrastructure.Mediators.Abstract;
using Common.CropComponent.Implementations;
using Common.NavigationControl.States;
using Common.NavigationControl.Implementation.States;
using Common.Infrastructure.Mediators.Base;
using Common.Notification;
using Luminar.Core.Models.Modes;

namespace Luminar.Core.Logics.Modes
{
    public class LuminarModesCommandManager: ModesCommandManager
    {
        /// <summary>
        /// Brush size steps come as separate decrease/increase pairs per suffix (none, DnB, CnS,
        /// GenErase, Erase), and each command gets its own instance on first read.
        /// </summary>
        private CommandMediator _decreaseBrushSize;
        private CommandMediator _increaseBrushSize;
        private CommandMediator _decreaseBrushSizeDnB;
        private CommandMediator _increaseBrushSizeDnB;

        /// <summary>
        /// Softness has a plain pair and a CnS pair. Opacity has only a plain pair.
        /// </summary>
        private CommandMediator _decreaseBrushSoftness;
        private CommandMediator _increaseBrushSoftness;
        private CommandMediator _decreaseBrushSizeCnS;
        private CommandMediator _increaseBrushSizeCnS;
        private CommandMediator _decreaseBrushSizeGenErase;
        private CommandMediator _increaseBrushSizeGenErase;
        /// <summary>
        /// GenErase has its own mode-change command alongside its size pair. It is separate from
        /// ChangeBrushMode and ChangeEraseMode.
        /// </summary>
        private CommandMediator _changeGenEraseBrushMode;
        private CommandMediator _decreaseBrushSizeErase;
        private CommandMediator _increaseBrushSizeErase;
        private CommandMediator _decreaseBrushSoftnessCnS;
        private CommandMediator _increaseBrushSoftnessCnS;
        private CommandMediator _decreaseBrushOpacity;
        private CommandMediator _increaseBrushOpacity;
        private CommandMediator _changeBrushMode;
        private CommandMediator _changeEraseMode;
        /// <summary>
        /// One completion command per tool. Each is an independent instance, created only when its
        /// own property is read.
        /// </summary>
        private CommandMediator _cropDone;
        private CommandMediator _transformDone;
        private CommandMediator _cloneStampDone;
        private CommandMediator _eraseDone;
        private CommandMediator _moveDone;
        private CommandMediator _brushDone;
        private CommandMediator _radialDone;
        private CommandMediator _gradientDone;
        /// <summary>
        /// Linear and radial mask inversion are separate mediators with separate fields.
        /// </summary>
        private CommandMediator _invertLinearMask;
        private CommandMediator _invertRadialMask;
        private CommandMediator _dodgeAndBurnDone;
        /// <summary>
        /// The only parametric field in this class. It carries a double, while the other crop
        /// commands take no argument.
        /// </summary>
        private ParametricCommandMediator<double> _cropRotate;
        private CommandMediator _cropAspectRotate;
        private CommandMediator _resetCropControl;
        private CommandMediator _changeDodgeBurnBrushMode;

        /// <summary>
        /// Pattern shared by every property below: the getter returns the field if it is set,
        /// otherwise it creates a CommandMediator, stores it and returns it. The protected setter
        /// lets a derived class put its own mediator in place, and a null assignment causes the
        /// next read to create a new one.
        /// </summary>
        public override CommandMediator DecreaseBrushSize
        {
            get => _decreaseBrushSize ?? (_decreaseBrushSize = new CommandMediator());
            protected set => _decreaseBrushSize = value;
        }
        public override CommandMediator IncreaseBrushSize
        {
            get => _increaseBrushSize ?? (_increaseBrushSize = new CommandMediator());
            protected set => _increaseBrushSize = value;
        }
        /// <summary>
        /// The CnS pair is distinct from the plain pair above, so reading one neither creates nor
        /// touches the other.
        /// </summary>
        public override CommandMediator DecreaseBrushSizeCnS
        {
            get => _decreaseBrushSizeCnS ?? (_decreaseBrushSizeCnS = new CommandMediator());
            protected set => _decreaseBrushSizeCnS = value;
        }
        public override CommandMediator IncreaseBrushSizeCnS
        {
            get => _increaseBrushSizeCnS ?? (_increaseBrushSizeCnS = new CommandMediator());
            protected set => _increaseBrushSizeCnS = value;
        }
        /// <summary>
        /// The Erase size pair is again its own set of instances, separate from the GenErase pair
        /// further down.
        /// </summary>
        public override CommandMediator DecreaseBrushSizeErase
        {
            get => _decreaseBrushSizeErase ?? (_decreaseBrushSizeErase = new CommandMediator());
            protected set => _decreaseBrushSizeErase = value;
        }
        public override CommandMediator IncreaseBrushSizeErase
        {
            get => _increaseBrushSizeErase ?? (_increaseBrushSizeErase = new CommandMediator());
            protected set => _increaseBrushSizeErase = value;
        }
        /// <summary>
        /// CnS softness steps are separate from the plain softness steps declared below.
        /// </summary>
        public override CommandMediator DecreaseBrushSoftnessCnS
        {
            get => _decreaseBrushSoftnessCnS ?? (_decreaseBrushSoftnessCnS = new CommandMediator());
            protected set => _decreaseBrushSoftnessCnS = value;
        }
        public override CommandMediator IncreaseBrushSoftnessCnS
        {
            get => _increaseBrushSoftnessCnS ?? (_increaseBrushSoftnessCnS = new CommandMediator());
            protected set => _increaseBrushSoftnessCnS = value;
        }
        /// <summary>
        /// The DnB size steps are declared in a different order from their fields. Order has no
        /// effect, because each property only touches its own field.
        /// </summary>
        public override CommandMediator DecreaseBrushSizeDnB
        {
            get => _decreaseBrushSizeDnB ?? (_decreaseBrushSizeDnB = new CommandMediator());
            protected set => _decreaseBrushSizeDnB = value;
        }
        public override CommandMediator IncreaseBrushSizeDnB
        {
            get => _increaseBrushSizeDnB ?? (_increaseBrushSizeDnB = new CommandMediator());
            protected set => _increaseBrushSizeDnB = value;
        }
        public override CommandMediator DecreaseBrushSoftness
        {
            get => _decreaseBrushSoftness ?? (_decreaseBrushSoftness = new CommandMediator());
            protected set => _decreaseBrushSoftness = value;
        }
        public override CommandMediator IncreaseBrushSoftness
        {
            get => _increaseBrushSoftness ?? (_increaseBrushSoftness = new CommandMediator());
            protected set => _increaseBrushSoftness = value;
        }
        /// <summary>
        /// Opacity steps exist only in this unsuffixed form.
        /// </summary>
        public override CommandMediator DecreaseBrushOpacity
        {
            get => _decreaseBrushOpacity ?? (_decreaseBrushOpacity = new CommandMediator());
            protected set => _decreaseBrushOpacity = value;
        }
        public override CommandMediator IncreaseBrushOpacity
        {
            get => _increaseBrushOpacity ?? (_increaseBrushOpacity = new CommandMediator());
            protected set => _increaseBrushOpacity = value;
        }
        /// <summary>
        /// ChangeBrushMode and ChangeEraseMode are separate instances. ChangeDodgeBurnBrushMode and
        /// ChangeGenEraseBrushMode further down are two more.
        /// </summary>
        public override CommandMediator ChangeBrushMode
        {
            get => _changeBrushMode ?? (_changeBrushMode = new CommandMediator());
            protected set => _changeBrushMode = value;
        }
        public override CommandMediator ChangeEraseMode
        {
            get => _changeEraseMode ?? (_changeEraseMode = new CommandMediator());
            protected set => _changeEraseMode = value;
        }
        /// <summary>
        /// Each completion command is created independently on first read, so reading CropDone does
        /// not create TransformDone or any other.
        /// </summary>
        public override CommandMediator CropDone
        {
            get => _cropDone ?? (_cropDone = new CommandMediator());
            protected set => _cropDone = value;
        }
        public override CommandMediator TransformDone
        {
            get => _transformDone ?? (_transformDone = new CommandMediator());
            protected set => _transformDone = value;
        }
        public override CommandMediator CloneStampDone
        {
            get => _cloneStampDone ?? (_cloneStampDone = new CommandMediator());
            protected set => _cloneStampDone = value;
        }
        public override CommandMediator EraseDone
        {
            get => _eraseDone ?? (_eraseDone = new CommandMediator());
            protected set => _eraseDone = value;
        }
        public override CommandMediator BrushDone
        {
            get => _brushDone ?? (_brushDone = new CommandMediator());
            protected set => _brushDone = value;
        }
        public override CommandMediator RadialDone
        {
            get => _radialDone ?? (_radialDone = new CommandMediator());
            protected set => _radialDone = value;
        }
        public override CommandMediator GradientDone
        {
            get => _gradientDone ?? (_gradientDone = new CommandMediator());
            protected set => _gradientDone = value;
        }
        /// <summary>
        /// Inverting the linear mask and inverting the radial mask are two unrelated instances.
        /// </summary>
        public override CommandMediator InvertLinearMask
        {
            get => _invertLinearMask ?? (_invertLinearMask = new CommandMediator());
            protected set => _invertLinearMask = value;
        }
        public override CommandMediator InvertRadialMask
        {
            get => _invertRadialMask ?? (_invertRadialMask = new CommandMediator());
            protected set => _invertRadialMask = value;
        }
        /// <summary>
        /// Dodge-and-burn completion is separate from BrushDone, even though both concern
        /// brush-driven tools.
        /// </summary>
        public override CommandMediator DodgeAndBurnDone
        {
            get => _dodgeAndBurnDone ?? (_dodgeAndBurnDone = new CommandMediator());
            protected set => _dodgeAndBurnDone = value;
        }
        /// <summary>
        /// The same lazy pattern, but the created instance is a
        /// ParametricCommandMediator&lt;double&gt;. A replacement set through the setter must also
        /// be of that type.
        /// </summary>
        public override ParametricCommandMediator<double> CropRotate {
            get => _cropRotate ?? (_cropRotate = new ParametricCommandMediator<double>());
            protected set => _cropRotate = value;
        }
        /// <summary>
        /// ResetCropControl and CropAspectRotate are plain mediators with no argument, unlike
        /// CropRotate.
        /// </summary>
        public override CommandMediator ResetCropControl
        {
            get => _resetCropControl ?? (_resetCropControl = new CommandMediator());
            protected set => _resetCropControl = value;
        }
        
        public override CommandMediator CropAspectRotate
        {
            get => _cropAspectRotate ?? (_cropAspectRotate = new CommandMediator());
            protected set => _cropAspectRotate = value;
        }
        
        /// <summary>
        /// MoveDone is declared apart from the other completion commands but follows the same lazy
        /// pattern.
        /// </summary>
        public override CommandMediator MoveDone
        {
            get => _moveDone ?? (_moveDone = new CommandMediator());
            protected set => _moveDone = value;
        }

        public override CommandMediator ChangeDodgeBurnBrushMode
        {
            // ??= assigns and returns the new instance only when the field is null. It has the
            // same effect as the ?? (field = ...) form used above.
            get => _changeDodgeBurnBrushMode ??= new CommandMediator();
            protected set => _changeDodgeBurnBrushMode = value;
        }

        public override CommandMediator DecreaseBrushSizeGenErase
        {
            // The GenErase size steps use the ??= form and behave exactly like the other size
            // pairs.
            get => _decreaseBrushSizeGenErase ??= new CommandMediator();
            protected set => _decreaseBrushSizeGenErase = value;
        }

        public override CommandMediator IncreaseBrushSizeGenErase
        {
            get => _increaseBrushSizeGenErase ??= new CommandMediator();
            protected set => _increaseBrushSizeGenErase = value;
        }

        public override CommandMediator ChangeGenEraseBrushMode
        {
            // Separate from ChangeBrushMode and ChangeDodgeBurnBrushMode. It is created only when
            // first read.
            get => _changeGenEraseBrushMode ??= new CommandMediator();
            protected set => _changeGenEraseBrushMode = value;
        }
    }
}
