/*
 * Provides the commands that change panel and dialog visibility, HSL channel visibility and the
 * background brush. Each is a mediator created on first read and cached. Every command is a plain
 * CommandMediator taking no argument, except ChangeBackground, which is a
 * ParametricCommandMediator<SolidColorBrush> from WPF's System.Windows.Media. The class is
 * internal and keeps no container or other state beyond these fields, which back the overrides
 * declared by PanelsVisibiltyCommandManager.
 */
using System.Windows.Media;

using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.Base;

namespace Luminar.Core.Logics.Modes
{
    internal class LuminarPanelsVisibilityCommandManager :PanelsVisibiltyCommandManager
    {
       

        /// <summary>
        /// Field names drop the Change suffix the properties carry. For example, _panelsVisibility
        /// backs PanelsVisibilityChange and _presetsVisibility backs PresetsPanelVisibilityChange.
        /// </summary>
        private CommandMediator _panelsVisibility;
        private CommandMediator _presetsVisibility;
        private CommandMediator _rightPanelVisibility;
        private CommandMediator _leftPanelVisibility;
        private CommandMediator _imageAttributesPanelVisibility;
        private CommandMediator _layersPanelVisibility;
        private CommandMediator _histogramPanelVisibility;
        /// <summary>
        /// Backs ImageInfoVisibilityChange. The lower-case i appears only in the field name.
        /// </summary>
        private CommandMediator _imageinfoVisibility;
        private CommandMediator _infoPanelVisibilityChange;
        private CommandMediator _libraryPanelVisibilityChange;
        private CommandMediator _editPanelVisibilityChange;
        private CommandMediator _filtersPanelVisibilityChange;
        private CommandMediator _searchDialogVisibilityChange;
        private CommandMediator _filmStripVisibilityChange;
        private CommandMediator _showUserPresets;
        /// <summary>
        /// Three separate HSL visibility commands, one per channel, each with its own field.
        /// </summary>
        private CommandMediator _hslSetHueVisible;
        private CommandMediator _hslSetSaturationVisible;
        private CommandMediator _hslSetLuminanceVisible;
        /// <summary>
        /// Typed to SolidColorBrush, so the command carries a WPF brush. No other parameter type
        /// appears in this class.
        /// </summary>
        private ParametricCommandMediator<SolidColorBrush> _changeBackground;

        /// <summary>
        /// Lazy pattern used by every property here: return the field when it is set, otherwise
        /// create, store and return a new mediator. The protected setter lets a derived class
        /// substitute one, and assigning null makes the next read create a fresh one.
        /// </summary>
        public override CommandMediator PanelsVisibilityChange
        {
            get => _panelsVisibility ?? (_panelsVisibility = new CommandMediator());
            protected set => _panelsVisibility = value;
        }

        public override CommandMediator PresetsPanelVisibilityChange
        {
            get => _presetsVisibility ?? (_presetsVisibility = new CommandMediator());
            protected set => _presetsVisibility = value;
        }

        /// <summary>
        /// Right and left panel toggles are separate instances, so each side has its own mediator.
        /// </summary>
        public override CommandMediator RightPanelVisibilityChange
        {
            get => _rightPanelVisibility ?? (_rightPanelVisibility = new CommandMediator());
            protected set => _rightPanelVisibility = value;
        }

        public override CommandMediator LeftPanelVisibilityChange
        {
            get => _leftPanelVisibility ?? (_leftPanelVisibility = new CommandMediator());
            protected set => _leftPanelVisibility = value;
        }

        /// <summary>
        /// Image attributes, layers and histogram toggles each create their own mediator on first
        /// read.
        /// </summary>
        public override CommandMediator ImageAttributesPanelVisibilityChange
        {
            get => _imageAttributesPanelVisibility ?? (_imageAttributesPanelVisibility = new CommandMediator());
            protected set => _imageAttributesPanelVisibility = value;
        }

        public override CommandMediator LayersPanelVisibilityChange
        {
            get => _layersPanelVisibility ?? (_layersPanelVisibility = new CommandMediator());
            protected set => _layersPanelVisibility = value;
        }

        public override CommandMediator HistogramPanelVisibilityChange
        {
            get => _histogramPanelVisibility ?? (_histogramPanelVisibility = new CommandMediator());
            protected set => _histogramPanelVisibility = value;
        }
        /// <summary>
        /// A derived class that sets this property writes _imageinfoVisibility, the field read by
        /// this getter.
        /// </summary>
        public override CommandMediator ImageInfoVisibilityChange
        {
            get => _imageinfoVisibility?? (_imageinfoVisibility = new CommandMediator());
            protected set => _imageinfoVisibility = value;
        }

        /// <summary>
        /// Info, library, edit and filters visibility commands each keep their own field and are
        /// created independently.
        /// </summary>
        public override CommandMediator InfoPanelVisibilityChange
        {
            get => _infoPanelVisibilityChange ?? (_infoPanelVisibilityChange = new CommandMediator());
            protected set => _infoPanelVisibilityChange = value;
        }
       
        public override CommandMediator LibraryPanelVisibilityChange
        {
            get => _libraryPanelVisibilityChange ?? (_libraryPanelVisibilityChange = new CommandMediator());
            protected set => _libraryPanelVisibilityChange = value;
        }
       
        public override CommandMediator EditPanelVisibilityChange
        {
            get => _editPanelVisibilityChange ?? (_editPanelVisibilityChange = new CommandMediator());
            protected set => _editPanelVisibilityChange = value;
        }
       
        public override CommandMediator FiltersPanelVisibilityChange
        {
            get => _filtersPanelVisibilityChange ?? (_filtersPanelVisibilityChange = new CommandMediator());
            protected set => _filtersPanelVisibilityChange = value;
        }
        /// <summary>
        /// Search dialog and film strip visibility follow the same pattern. Reading one does not
        /// create the other.
        /// </summary>
        public override CommandMediator SearchDialogVisibilityChange
        {
            get => _searchDialogVisibilityChange ?? (_searchDialogVisibilityChange = new CommandMediator());
            protected set => _searchDialogVisibilityChange = value;
        }

        public override CommandMediator FilmStripVisibilityChange
        {
            get => _filmStripVisibilityChange ?? (_filmStripVisibilityChange = new CommandMediator());
            protected set => _filmStripVisibilityChange = value;
        }
        /// <summary>
        /// Each HSL channel command is created on its own first read. Reading Hue leaves the
        /// Saturation and Luminance fields null until they are read.
        /// </summary>
        public override CommandMediator HSLSetHueVisible
        {
            get => _hslSetHueVisible ?? (_hslSetHueVisible = new CommandMediator());
            protected set => _hslSetHueVisible = value;
        }
        public override CommandMediator HSLSetSaturationVisible
        {
            get => _hslSetSaturationVisible ?? (_hslSetSaturationVisible = new CommandMediator());
            protected set => _hslSetSaturationVisible = value;
        }
        public override CommandMediator HSLSetLuminanceVisible
        {
            get => _hslSetLuminanceVisible ?? (_hslSetLuminanceVisible = new CommandMediator());
            protected set => _hslSetLuminanceVisible = value;
        }
        /// <summary>
        /// Creates the parametric mediator on first read. A replacement set through the setter must
        /// be a ParametricCommandMediator&lt;SolidColorBrush&gt;.
        /// </summary>
        public override ParametricCommandMediator<SolidColorBrush> ChangeBackground
        {
            get => _changeBackground ?? (_changeBackground = new ParametricCommandMediator<SolidColorBrush>());
            protected set => _changeBackground = value;
        }

        /// <summary>
        /// Declared last, while its field sits among the panel fields. Placement does not matter,
        /// because each property reads and writes only its own field.
        /// </summary>
        public override CommandMediator ShowUserPresets
        {
            get => _showUserPresets ?? (_showUserPresets = new CommandMediator());
            protected set => _showUserPresets = value;
        }
    }
}
