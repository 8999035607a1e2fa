/*
 * Supplies the preset commands (apply, choose group, step next or previous, create) as mediators.
 * Each is created on first read and then shared, so every caller gets the same instance until a
 * subclass replaces it through the protected setter.
 */
namespace Luminar.Core.Logics.Modes
{
    using Common.Infrastructure.Mediators.Abstract;
    using Common.Infrastructure.Mediators.Base;

    public class LuminarPresetsCommandManager : PresetsCommandManager
    {
        #region Fields

        private ParametricCommandMediator<int> _setPreset;
        private ParametricCommandMediator<int> _selectGroup;
        private ParametricCommandMediator<(string name, bool isCurrentGroup)> _createPreset;
        private CommandMediator _selectNext;
        private CommandMediator _selectPrevious;

        #endregion

        #region Properties

        public override ParametricCommandMediator<int> SetPreset
        {
            // When the field is null, including after a subclass set it to null, the getter
            // creates and stores a new mediator, so it never returns null.
            get => _setPreset ?? (_setPreset = new ParametricCommandMediator<int>());
            // Code already holding the old instance keeps it; a replacement reaches only later
            // reads.
            protected set => _setPreset = value;
        }

        public override ParametricCommandMediator<int> SelectGroup
        {
            get => _selectGroup ?? (_selectGroup = new ParametricCommandMediator<int>());
            protected set => _selectGroup = value;
        }

        public override CommandMediator SelectNext
        {
            get => _selectNext ?? (_selectNext = new CommandMediator());
            protected set => _selectNext = value;
        }

        public override CommandMediator SelectPrevious
        {
            get => _selectPrevious ?? (_selectPrevious = new CommandMediator());
            protected set => _selectPrevious = value;
        }

        public override ParametricCommandMediator<(string name, bool isCurrentGroup)> CreatePreset
        {
            get => _createPreset ?? (_createPreset = new ParametricCommandMediator<(string name, bool isCurrentGroup)>());
            protected set => _createPreset = value;
        }

        #endregion
    }
}
