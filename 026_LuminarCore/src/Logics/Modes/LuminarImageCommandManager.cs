/*
 * Exposes image geometry and lens-correction commands as lazily created, cached mediators. The
 * rotate, flip and reset commands are Luminar model types built with the container passed to the
 * constructor. The three correction commands are plain ParametricCommandMediator<double> instances
 * that carry a numeric argument and get no container. Nothing is built until its property is first
 * read.
 */
using System.Resources;
using Common.Plugin.Containers;

using Common.Infrastructure.Mediators.Base;
using Common.Infrastructure.Mediators.Abstract;
using Common.PictureRepresenter.Implementations.OpenCL.Clone;
using Common.Notification;
using Luminar.Core.Models.Image;
using Luminar.Core.Containers;


namespace Luminar.Core.Logics.Modes
{
    public class LuminarImageCommandManager : ImageCommandManager
    {
        /// <summary>
        /// Captured by the constructor and passed to each geometry model only at that model's first
        /// read.
        /// </summary>
        private LuminarContainer _container;
        private CommandMediator _rotateRight;
        private CommandMediator _rotateLeft;
        private CommandMediator _flipVertical;
        private CommandMediator _flipHorizontal;
        private CommandMediator _resetFlipRotate;
        private ParametricCommandMediator<double> _fixLensDistortion;
        private ParametricCommandMediator<double> _removeChromaticAberration;
        private ParametricCommandMediator<double> _defringe;

        public LuminarImageCommandManager(LuminarContainer container)
        {
            _container = container;
        }
        
        /// <summary>
        /// Reading this builds the rotate model once and caches it. A derived class may replace it
        /// through the protected setter, and a null assignment causes a rebuild on the next read.
        /// </summary>
        public override CommandMediator RotateRight
        {
            get => _rotateRight ?? (_rotateRight = new LuminarRotateRightModel(_container));
            protected set => _rotateRight = value;
        }
        public override CommandMediator RotateLeft
        {
            get => _rotateLeft ?? (_rotateLeft = new LuminarRotateLeftModel(_container));
            protected set => _rotateLeft = value;
        }
        public override CommandMediator FlipHorizontal
        {
            get => _flipHorizontal ?? (_flipHorizontal = new LuminarFlipHorizontalModel(_container));
            protected set => _flipHorizontal = value;
        }
        public override CommandMediator FlipVertical
        {
            get => _flipVertical ?? (_flipVertical = new LuminarFlipVerticalModel(_container));
            protected set => _flipVertical = value;
        }
        
        /// <summary>
        /// Built with the same container instance as the rotate and flip models, so all five
        /// geometry commands receive one shared container object.
        /// </summary>
        public override CommandMediator ResetFlipRotate
        {
            get => _resetFlipRotate ?? (_resetFlipRotate = new LuminarResetFlipRotateModel(_container));
            protected set => _resetFlipRotate = value;
        }

        /// <summary>
        /// Parametric with a double, so invoking it carries a numeric value. Unlike the geometry
        /// commands above, it is built without the container.
        /// </summary>
        public override ParametricCommandMediator<double> FixLensDistortion
        {
            get => _fixLensDistortion ?? (_fixLensDistortion = new ParametricCommandMediator<double>());
            protected set => _fixLensDistortion = value;
        }
        public override ParametricCommandMediator<double> RemoveChromaticAberration
        {
            get => _removeChromaticAberration ?? (_removeChromaticAberration = new ParametricCommandMediator<double>());
            protected set => _removeChromaticAberration = value;
        }
        public override ParametricCommandMediator<double> Defringe
        {
            get => _defringe ?? (_defringe = new ParametricCommandMediator<double>());
            protected set => _defringe = value;
        }
    }
}
