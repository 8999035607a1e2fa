/*
 * Provides undo, redo and a history-step command, each created lazily on first read and cached,
 * with no container or other state held here.
 */
using System.Resources;

using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.Base;
using Common.ExportDialog;
using Common.PictureRepresenter.Implementations.OpenCL.Stamp;
using Common.PictureObjectModel.History;
using Luminar.Core.Containers;
using Luminar.Core.Models.ChannelMixer;
using Luminar.Core.Models.History;
using Common.Notification.Lawyer;
using Common.PictureObjectModel.Containers;


namespace Luminar.Core.Logics.Modes
{
    public class LuminarHistoryCommandManager: HistoryCommandManager
    {
        private CommandMediator _undo;
        private CommandMediator _redo;
        /// <summary>
        /// Takes a string argument when invoked, unlike undo and redo, which are plain mediators
        /// with no parameter.
        /// </summary>
        private ParametricCommandMediator<string> _historyStep;
        
        /// <summary>
        /// The first read creates and stores the mediator. Assigning null through the protected
        /// setter makes the next read create a new one.
        /// </summary>
        public override CommandMediator Undo
        {
            get => _undo ?? (_undo = new CommandMediator());
            protected set => _undo = value;
        }
        public override CommandMediator Redo
        {
            get => _redo ?? (_redo = new CommandMediator());
            protected set => _redo = value;
        }
        public override ParametricCommandMediator<string> HistoryStep
        {
            get => _historyStep ?? (_historyStep = new ParametricCommandMediator<string>());
            protected set => _historyStep = value;
        }
    }
}
