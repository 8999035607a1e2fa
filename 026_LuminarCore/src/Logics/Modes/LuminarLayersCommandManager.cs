/*
 * Provides layer commands for adding layers and merging them. Each is a plain CommandMediator
 * built on first read and cached in its field. No container is held, so none of these is tied to a
 * model here.
 */
using System.Resources;

using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.Base;

namespace Luminar.Core.Logics.Modes
{
    public class LuminarLayersCommandManager: LayersCommandManager
    {
        private CommandMediator _add;
        private CommandMediator _addImage;
        private CommandMediator _addStamped;

        private CommandMediator _mergeVisible;
        private CommandMediator _mergeAll;


        /// <summary>
        /// The ?? expression both stores and returns the new instance, so every later read gets the
        /// same object until the protected setter replaces it.
        /// </summary>
        public override CommandMediator Add
        {
            get => _add ?? (_add = new CommandMediator());
            protected set => _add = value;
        }
        public override CommandMediator AddImage
        {
            get => _addImage ?? (_addImage = new CommandMediator());
            protected set => _addImage = value;
        }
        public override CommandMediator AddStamped
        {
            get => _addStamped ?? (_addStamped = new CommandMediator());
            protected set => _addStamped = value;
        }
       
        
       
        /// <summary>
        /// The merge commands follow the same lazy pattern. A null assigned through the setter is
        /// replaced on the next read.
        /// </summary>
        public override CommandMediator MergeVisible
        {
            get => _mergeVisible ?? (_mergeVisible = new CommandMediator());
            protected set => _mergeVisible = value;
        }
        public override CommandMediator MergeAll
        {
            get => _mergeAll ?? (_mergeAll = new CommandMediator());
            protected set => _mergeAll = value;
        }
    }
}
