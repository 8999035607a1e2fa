/*
 * Gives each editing tool, plus clipping display and the color picker, its own command mediator.
 * Each one is created on first read and kept in a private field, so later reads return the same
 * object. Transform is built as a LuminarTranformNavigationModel, while every other tool gets a
 * plain CommandMediator. A subclass may swap any of them through the protected setters, and a null
 * assignment makes the next read build a fresh one.
 */
namespace Luminar.Core.Logics.Modes
{
    using Common.Core.Models.Navgation;
    using Common.Infrastructure.Mediators.Abstract;
    using Common.Infrastructure.Mediators.Base;
    using Luminar.Core.Containers;
    using Luminar.Core.Models.Navigation;

    public class LuminarToolsCommandManager : ToolsCommandManager
    {
        #region Fields

        /// <summary>
        /// Set only by the public constructor.
        /// </summary>
        private LuminarContainer _container;
        private CommandMediator _brush;
        private CommandMediator _crop;
        private CommandMediator _gradient;
        private CommandMediator _move;
        private CommandMediator _radial;
        private CommandMediator _cloneNStamp;
        private CommandMediator _erase;
        private CommandMediator _transform;
        private CommandMediator _colorPicker;
        private CommandMediator _showClipping;

        #endregion

        #region Constructors

        public LuminarToolsCommandManager(LuminarContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// Leaves the container null.
        /// </summary>
        internal LuminarToolsCommandManager()
        {
        }

        #endregion

        #region Properties

        public override CommandMediator Brush
        {
            // The tools' keys and commands are plain mediators, which 035's tools command manager
            // fills at start (it expands the tool's panel and chooses its mask); so are crop, move,
            // gradient, radial, clone and stamp and erase below.
            get => _brush ?? (_brush = new CommandMediator());
            // Replacing a mediator does not update code that already read the previous one.
            protected set => _brush = value;
        }

        public override CommandMediator Crop
        {
            get => _crop ?? (_crop = new CommandMediator());
            protected set => _crop = value;
        }

        public override CommandMediator Move
        {
            get => _move ?? (_move = new CommandMediator());
            protected set => _move = value;
        }

        public override CommandMediator Gradient
        {
            get => _gradient ?? (_gradient = new CommandMediator());
            protected set => _gradient = value;
        }

        public override CommandMediator Radial
        {
            get => _radial ?? (_radial = new CommandMediator());
            protected set => _radial = value;
        }

        public override CommandMediator CloneNStamp
        {
            get => _cloneNStamp ?? (_cloneNStamp = new CommandMediator());
            protected set => _cloneNStamp = value;
        }

        public override CommandMediator Erase
        {
            get => _erase ?? (_erase = new CommandMediator());
            protected set => _erase = value;
        }

        public override CommandMediator Transform
        {
            // The only tool given a subtype instead of a plain mediator. The field's type is
            // CommandMediator, so a setter may store any mediator here; only the lazy path builds
            // the navigation model.
            get => _transform ?? (_transform = new LuminarTranformNavigationModel());
            protected set => _transform = value;
        }

        public override CommandMediator ShowHideClipping
        {
            // Backed by _showClipping, whose name does not match the property's.
            get => _showClipping ?? (_showClipping = new CommandMediator());
            protected set => _showClipping = value;
        }

        public override CommandMediator ColorPicker
        {
            // Lazy like the rest: until this property is first read, _colorPicker stays null.
            get => _colorPicker ?? (_colorPicker = new CommandMediator());
            protected set => _colorPicker = value;
        }

        #endregion
    }
}
