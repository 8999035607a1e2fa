/*
 * Holds three visibility flags, for the edited image, the original image and the splitter, and
 * switches them between a default, a compare and a quick-compare layout. A CompareVisibilityModel
 * built from the render manager raises events that choose the layout, and the view binds to the
 * flags. Quick compare saves whether the splitter was shown, so that ending it returns to the
 * compare layout or to the default one.
 */
using Common.Core.Interfaces;
using Common.MVVM;
using Luminar.PreviewImage.Models;
using System.Linq.Expressions;

namespace Luminar.PreviewImage.ViewModels
{
    public class CompareVisibilityViewModel : ObservableItem
    {
        #region Fields

        /// <summary>
        /// Raises CompareVisibilityChanged and QuickCompareVisibilityChanged. Init subscribes to
        /// both once.
        /// </summary>
        private readonly CompareVisibilityModel _compareVisibilityModel;
        private bool _originalImageIsVisible;
        private bool _imageIsVisible;
        private bool _splitterImageIsVisible;
        /// <summary>
        /// Splitter state captured when quick compare begins. RemoveQuickCompareVisibility reads it
        /// to choose the layout to go back to.
        /// </summary>
        private bool _splitterImageIsVisibleBeforeQuickCompare;
        /// <summary>
        /// True only between SetQuickCompareVisibility and RemoveQuickCompareVisibility. It keeps a
        /// repeated start from overwriting the saved splitter state.
        /// </summary>
        private bool _isQuickCompareActivate;

        #endregion

        #region Ctor

        public CompareVisibilityViewModel(IRenderManager renderManager)
        {
            _compareVisibilityModel = new CompareVisibilityModel(renderManager);

            // Subscribes to the model events and applies the default layout, so the flags start as
            // edited image only.
            Init();
        }

        #endregion

        #region Bindings

        #region OriginalImageIsVisible

        public bool OriginalImageIsVisible
        {
            get => _originalImageIsVisible;
            set
            {
                if (_originalImageIsVisible != value)
                {
                    _originalImageIsVisible = value;
                    RaisePropertyChanged(() => OriginalImageIsVisible);
                }
            }
        }

        #endregion

        #region ImageIsVisible

        public bool ImageIsVisible
        {
            get => _imageIsVisible;
            set
            {
                if (_imageIsVisible != value)
                {
                    _imageIsVisible = value;
                    RaisePropertyChanged(() => ImageIsVisible);
                }
            }
        }

        #endregion

        #region SplitterImageIsVisible

        public bool SplitterImageIsVisible
        {
            get => _splitterImageIsVisible;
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

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Passes the settings to the model. ResetControlSettings is the matching unload.
        /// </summary>
        public void LoadControlSettings(Common.Core.Interfaces.ImageView.IControlSettings controlSettings)
        {
            _compareVisibilityModel.LoadModel(controlSettings);
        }

        public void ResetControlSettings()
        {
            _compareVisibilityModel.UnloadModel();
        }

        /// <summary>
        /// Default layout: edited image only, with no original and no splitter.
        /// </summary>
        public void SetDefaultVisibility()
        {
            SplitterImageIsVisible = false;
            OriginalImageIsVisible = false;
            ImageIsVisible = true;
        }

        /// <summary>
        /// Shows only the original image. A second call while active returns at once; without that
        /// guard the saved value would become false, because the splitter is already hidden, and
        /// the compare layout could not come back.
        /// </summary>
        public void SetQuickCompareVisibility()
        {
            if (_isQuickCompareActivate) return;

            _splitterImageIsVisibleBeforeQuickCompare = SplitterImageIsVisible;

            SplitterImageIsVisible = false;
            OriginalImageIsVisible = true;
            ImageIsVisible = false;

            _isQuickCompareActivate = true;

        }

        /// <summary>
        /// Restores from the saved splitter state. For example, splitter on, then quick compare,
        /// then release calls SetCompareVisibility with all three flags true. It does not test
        /// _isQuickCompareActivate, so it uses whatever value was last saved.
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

        /// <summary>
        /// Compare layout: all three parts are visible so the splitter can divide the original and
        /// edited images.
        /// </summary>
        public void SetCompareVisibility()
        {
            SplitterImageIsVisible = true;
            OriginalImageIsVisible = true;
            ImageIsVisible = true;
        }

        #endregion

        #region Private

        private void Init()
        {
            _compareVisibilityModel.CompareVisibilityChanged += OnModelCompareVisibilityChanged;
            _compareVisibilityModel.QuickCompareVisibilityChanged += OnModelQuickCompareVisibilityChanged;

            SetDefaultVisibility();
        }

        /// <summary>
        /// true selects the compare layout and false the default one.
        /// </summary>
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

        /// <summary>
        /// true starts quick compare and false ends it.
        /// </summary>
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

        #endregion
    }
}
