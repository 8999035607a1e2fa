/*
 * Supplies the content area's commands: three kinds of compare, zoom in and out, full screen, fit
 * to screen, 100% zoom and changing the zoom mode. It also has separate generative versions of
 * fit, 100%, zoom in, zoom out and quick compare. Every property follows one pattern: its backing
 * field is filled with a new CommandMediator on the first read and returned on later reads. A
 * protected setter lets a subclass put in its own mediator.
 */
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.Base;

namespace Luminar.Core.Logics.Modes
{
    public class LuminarContentCommandManager : ContentCommandManager
    {
        /// <summary>
        /// Each field stays null until its property is first read or set.
        /// </summary>
        private CommandMediator _compare;
        private CommandMediator _quickCompare;
        private CommandMediator _splitCompare;
        private CommandMediator _zoomIn;
        private CommandMediator _zoomOut;
        private CommandMediator _fullScreen;
        private CommandMediator _fitToScreen;
        private CommandMediator _zoom100;
        private CommandMediator _changeZoom;
        private CommandMediator _generativeFitToScreen;
        private CommandMediator _generativeZoom100;
        private CommandMediator _generativeZoomIn;
        private CommandMediator _generativeZoomOut;
        private CommandMediator _generativeQuickCompare;

        /// <summary>
        /// If a subclass sets the property to null, the next read creates a fresh mediator, so
        /// these getters never return null.
        /// </summary>
        public override CommandMediator Compare
        {
            get => _compare ?? (_compare = new CommandMediator());
            protected set => _compare = value;
        }

        public override CommandMediator QuickCompare
        {
            get => _quickCompare ?? (_quickCompare = new CommandMediator());
            protected set => _quickCompare = value;
        }

        public override CommandMediator SplitCompare
        {
            get => _splitCompare ?? (_splitCompare = new CommandMediator());
            protected set => _splitCompare = value;
        }

        public override CommandMediator ZoomIn
        {
            get => _zoomIn ?? (_zoomIn = new CommandMediator());
            protected set => _zoomIn = value;
        }

        public override CommandMediator ZoomOut
        {
            get => _zoomOut ?? (_zoomOut = new CommandMediator());
            protected set => _zoomOut = value;
        }

        public override CommandMediator FullScreen
        {
            get => _fullScreen ?? (_fullScreen = new CommandMediator());
            protected set => _fullScreen = value;
        }

        public override CommandMediator FitToScreen
        {
            get => _fitToScreen ?? (_fitToScreen = new CommandMediator());
            protected set => _fitToScreen = value;
        }

        public override CommandMediator Zoom100
        {
            get => _zoom100 ?? (_zoom100 = new CommandMediator());
            protected set => _zoom100 = value;
        }

        /// <summary>
        /// The backing field for ChangeZoomMode is named _changeZoom; the pattern is otherwise the
        /// same.
        /// </summary>
        public override CommandMediator ChangeZoomMode
        {
            get => _changeZoom ?? (_changeZoom = new CommandMediator());
            protected set => _changeZoom = value;
        }

        /// <summary>
        /// The generative commands are their own mediator instances, separate from the plain ones,
        /// so a handler attached to FitToScreen is not attached to GenerativeFitToScreen.
        /// </summary>
        public override CommandMediator GenerativeFitToScreen
        {
            get => _generativeFitToScreen ?? (_generativeFitToScreen = new CommandMediator());
            protected set => _generativeFitToScreen = value;
        }

        public override CommandMediator GenerativeZoom100
        {
            get => _generativeZoom100 ?? (_generativeZoom100 = new CommandMediator());
            protected set => _generativeZoom100 = value;
        }

        public override CommandMediator GenerativeZoomIn
        {
            get => _generativeZoomIn ?? (_generativeZoomIn = new CommandMediator());
            protected set => _generativeZoomIn = value;
        }

        public override CommandMediator GenerativeZoomOut
        {
            get => _generativeZoomOut ?? (_generativeZoomOut = new CommandMediator());
            protected set => _generativeZoomOut = value;
        }

        public override CommandMediator GenerativeQuickCompare
        {
            get => _generativeQuickCompare ?? (_generativeQuickCompare = new CommandMediator());
            protected set => _generativeQuickCompare = value;
        }
    }
}
