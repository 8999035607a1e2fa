/*
 * Holds visibility flags for the edited image, the original image and the splitter image, and
 * switches them among three layouts. The default layout shows the edited image only, compare shows
 * all three, and quick compare shows the original only. A CompareVisibilityModel built from the
 * render manager raises the two events that drive the switches; Init subscribes to them during
 * construction and applies the default layout. Quick compare remembers whether the splitter was
 * shown, so leaving it restores either the compare or the default layout. Each setter raises
 * PropertyChanged only when the value changes.
 */
using Common.Core.Interfaces.ImageView;
using Common.GLImageView.Models;
using Luminar.PreviewImage.Models;
using Common.MVVM;
using Common.Core.Interfaces;

namespace Common.GLImageView.ViewModels
{
    public class CompareVisibilityViewModel : ObservableItem, ICompareVisibilityViewModel
    {
        #region Fields

        private CompareVisibilityModel _compareVisibilityModel;
        private bool _originalImageIsVisible;
        private bool _imageIsVisible;
        private bool _splitterImageIsVisible;

        /// <summary>
        /// Snapshot of SplitterImageIsVisible taken when quick compare starts;
        /// RemoveQuickCompareVisibility reads it to choose the layout to return to.
        /// </summary>
        private bool _splitterImageIsVisibleBeforeQuickCompare;
        /// <summary>
        /// Guards against a second start: a repeated SetQuickCompareVisibility would otherwise
        /// overwrite the snapshot with false, because the splitter is already hidden by then.
        /// </summary>
        private bool _isQuickCompareActivate;

        #endregion

        #region Constructors

        public CompareVisibilityViewModel(IRenderManager renderManager)
        {
            _compareVisibilityModel = new CompareVisibilityModel(renderManager);

            Init();
        }

        #endregion

        #region Properties

        public bool OriginalImageIsVisible
        {
            get { return _originalImageIsVisible; }
            set
            {
                if (_originalImageIsVisible != value)
                {
                    _originalImageIsVisible = value;
                    RaisePropertyChanged(() => OriginalImageIsVisible);
                }
            }
        }

        public bool ImageIsVisible
        {
            get { return _imageIsVisible; }
            set
            {
                if (_imageIsVisible != value)
                {
                    _imageIsVisible = value;
                    RaisePropertyChanged(() => ImageIsVisible);
                }
            }
        }

        public bool SplitterImageIsVisible
        {
            get { return _splitterImageIsVisible; }
            set
            {
                if (_splitterImageIsVisible != value)
                {
                    _splitterImageIsVisible = value;
                    RaisePropertyChanged(() => SplitterImageIsVisible);
                }
            }
        }

        #endregion

        #region Methods

        public void LoadControlSettings(IControlSettings controlSettings)
        {
            _compareVisibilityModel.LoadModel(controlSettings);
        }

        public void ResetControlSettings()
        {
            _compareVisibilityModel.UnloadModel();
        }

        public void SetDefaultVisibility()
        {
            SplitterImageIsVisible = false;
            OriginalImageIsVisible = false;
            ImageIsVisible = true;
        }

        public void SetQuickCompareVisibility()
        {
            if (_isQuickCompareActivate) { return; }

            _splitterImageIsVisibleBeforeQuickCompare = SplitterImageIsVisible;
            SplitterImageIsVisible = false;
            OriginalImageIsVisible = true;
            ImageIsVisible = false;
            _isQuickCompareActivate = true;
        }

        /// <summary>
        /// Also runs without a prior start and then uses the last snapshot, which begins as false,
        /// so the default layout is applied. Example: with compare on, quick compare on then off
        /// finds the snapshot true and restores the compare layout.
        /// </summary>
        public void RemoveQuickCompareVisibility()
        {
            if (_splitterImageIsVisibleBeforeQuickCompare)
            {
                SetCompareVisibility();
            }
            else
            {
                SetDefaultVisibility();
            }
            _isQuickCompareActivate = false;
        }

        public void SetCompareVisibility()
        {
            SplitterImageIsVisible = true;
            OriginalImageIsVisible = true;
            ImageIsVisible = true;
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// Handlers are attached before the defaults are applied and stay attached for the object's
        /// life, since ResetControlSettings only unloads the model.
        /// </summary>
        private void Init()
        {
            _compareVisibilityModel.CompareVisibilityChanged += OnModelCompareVisibilityChanged;
            _compareVisibilityModel.QuickCompareVisibilityChanged += OnModelQuickCompareVisibilityChanged;

            SetDefaultVisibility();
        }

        private void OnModelCompareVisibilityChanged(bool isVisible)
        {
            if (isVisible)
            {
                SetCompareVisibility();
            }
            else
            {
                SetDefaultVisibility();
            }

        }

        private void OnModelQuickCompareVisibilityChanged(bool isVisible)
        {
            if (isVisible)
            {
                SetQuickCompareVisibility();
            }
            else
            {
                RemoveQuickCompareVisibility();
            }
        }
        #endregion
    }
}
