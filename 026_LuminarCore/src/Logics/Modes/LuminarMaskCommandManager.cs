/*
 * Exposes mask commands such as clear, invert, fill, copy, paste, show and hide as lazily built
 * mediators. Seven of the eight are Luminar mask models constructed with the container passed in.
 * Switching mask visibility is a plain CommandMediator that gets no container. Each is created on
 * its first read and cached in its own field.
 */
using System.Resources;

using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.Base;
using Common.Notification;
using Luminar.Core.Containers;
using Luminar.Core.Models.Mask;

namespace Luminar.Core.Logics.Modes
{
    public class LuminarMaskCommandManager: MaskCommandManager
    {
        /// <summary>
        /// Set by the constructor and handed to every mask model at that model's first access.
        /// </summary>
        private LuminarContainer _container;
        private CommandMediator _clearMask;
        private CommandMediator _invertMask;
        private CommandMediator _fillMask;
        private CommandMediator _copyMask;
        private CommandMediator _pasteMask;
        private CommandMediator _showMask;
        private CommandMediator _hideMask;
        private CommandMediator _switchMaskVisibility;

        public LuminarMaskCommandManager(LuminarContainer container)
        {
            _container = container;
        }
        
        /// <summary>
        /// The first read builds the clear model with the container and stores it. A derived class
        /// can set another mediator, and setting null makes the next read rebuild.
        /// </summary>
        public override CommandMediator ClearMask
        {
            get => _clearMask ?? (_clearMask = new LuminarMaskClearModel(_container));
            protected set => _clearMask = value;
        }
        public override CommandMediator InvertMask{
            get => _invertMask ?? (_invertMask = new LuminarMaskInvertModel(_container));
            protected set => _invertMask = value;
        }
        public override CommandMediator FillMask{
            get => _fillMask ?? (_fillMask = new LuminarMaskFillModel(_container));
            protected set => _fillMask = value;
        }
        /// <summary>
        /// Copy and paste are separate model instances that receive the same container object.
        /// </summary>
        public override CommandMediator CopyMask{
            get => _copyMask ?? (_copyMask = new LuminarMaskCopyModel(_container));
            protected set => _copyMask = value;
        }
        public override CommandMediator PasteMask{
            get => _pasteMask ?? (_pasteMask = new LuminarMaskPasteModel(_container));
            protected set => _pasteMask = value;
        }
        /// <summary>
        /// Show and hide are distinct models, each built only when its own property is read.
        /// </summary>
        public override CommandMediator ShowMask{
            get => _showMask ?? (_showMask = new LuminarMaskShowModel(_container));
            protected set => _showMask = value;
        }
        public override CommandMediator HideMask{
            get => _hideMask ?? (_hideMask = new LuminarMaskHideModel(_container));
            protected set => _hideMask = value;
        }
        /// <summary>
        /// Unlike show and hide, this toggle is a bare mediator with no container.
        /// </summary>
        public override CommandMediator SwitchMaskVisibility
        {
            get => _switchMaskVisibility ?? (_switchMaskVisibility = new CommandMediator());
            protected set => _switchMaskVisibility = value;
        }
    }
}
