/*
 * Lets the user regroup photos into exposure brackets before building an HDR panorama, then passes
 * the result to the projection step. On navigation, every bracket from the incoming parameters is
 * copied into a fresh PanoramaBracketViewModel, and on first entry a second copy is kept as the
 * reset snapshot. Drag-and-drop moves, photo removal and bracket removal all edit Brackets in
 * place, then rename the affected brackets, recompute the hint and button state, and raise
 * OnDataUpdated. GoNext forwards the brackets with the HDR settings, while SkipHDR flattens all
 * photos into one capture-time-ordered list without them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Extensions;
using Common.Localizer.Helpers;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Interfaces;
using Luminar.UI.Interfaces;
using Luminar.UI.Models;
using Luminar5.UI.Models;
using Luminar5.UI.Models.Navigation;
using Luminar5.UI.Models.Panorama.HDRPanorama;
using Luminar5.UI.ViewModels.RightPanel.Library.Panorama;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.RightPanel.Library.HDRMerge
{
    public class PanoramaHDRBracketsViewModel : PanoramaNavigationViewModel
    {
        #region Private members

        /// <summary>
        /// Both hint strings are translated once, when the instance is created, so a later language
        /// change does not reach an existing view model.
        /// </summary>
        private readonly string _noImagesText = TranslatorExtension.Translate("To create a panorama, you typically need a series of at least two overlapping photographs of a scene. For an HDR panorama, you require a series of multiple photos taken at different exposure levels.");
        private readonly string _notEnoughBracketsText = TranslatorExtension.Translate("To create a panorama, you typically need a series of at least two overlapping photographs of a scene.");

        private ObservableCollection<IBracketViewModel> _brackets;
        private DelegateCommand<IBracketExtensionItem> _removePhotoCommand;
        private DelegateCommand<IBracketViewModel> _removeBracketCommand;
        private DelegateCommand<DragEventArgs> _moveImagePreviewCommand;
        private DelegateCommand _skipHDRCommand;
        private DelegateCommand _updateSelectionCommand;
        private NavigationParams _navigationParam;
        private bool _isHintVisible;
        private string _hintText;
        /// <summary>
        /// Snapshot taken on New navigation; Reset copies from it again rather than reusing it, so
        /// user edits never touch these objects.
        /// </summary>
        private List<IBracketViewModel> _initialBrackets;
        /// <summary>
        /// These two flags are the state the command guards read; only ValidateHintsAndButtons
        /// writes them, so it must run after every change to Brackets.
        /// </summary>
        private bool _noImages;
        private bool _isDragging;
        private bool _notEnoughBrackets;

        #endregion

        #region Dependecies Properties

        /// <summary>
        /// Each command is built on first access and then cached, so bindings always get the same
        /// instance.
        /// </summary>
        public DelegateCommand<IBracketExtensionItem> RemovePhotoCommand =>
            _removePhotoCommand ?? (_removePhotoCommand =
                new DelegateCommand<IBracketExtensionItem>(RemoveItemCommandExecute));

        public DelegateCommand<IBracketViewModel> RemoveBracketCommand => _removeBracketCommand ??
                                                                          (_removeBracketCommand =
                                                                              new DelegateCommand<IBracketViewModel>(
                                                                                  RemoveBracketCommandExecute));

        public DelegateCommand<DragEventArgs> MoveImageCommand => _moveImagePreviewCommand ?? (_moveImagePreviewCommand =
                                                                      new DelegateCommand<DragEventArgs>(
                                                                          MoveImageCommandExecute));

        /// <summary>
        /// Its CanExecute reads _noImages, so ValidateHintsAndButtons raises CanExecuteChanged on
        /// it whenever the flag may have changed.
        /// </summary>
        public DelegateCommand SkipHDRCommand => _skipHDRCommand ?? (_skipHDRCommand =
                                                     new DelegateCommand(SkipHDRCommandExecute,
                                                         SkipHDRCommandCanExecute));

        public DelegateCommand UpdateSelectionCommand => _updateSelectionCommand ?? (_updateSelectionCommand =
                                                             new DelegateCommand(UpdateSelectionExecute));


        public ObservableCollection<IBracketViewModel> Brackets
        {
            get => _brackets;
            set
            {
                SetProperty(ref _brackets, value);
            }
        }

        public bool IsHintVisible
        {
            get => _isHintVisible;
            set => SetProperty(ref _isHintVisible, value);
        }

        public string HintText
        {
            get => _hintText;
            set => SetProperty(ref _hintText, value);
        }

        public bool IsDragging
        {
            get => _isDragging;
            set => SetProperty(ref _isDragging, value);
        }

        #endregion

        #region Constructor

        public PanoramaHDRBracketsViewModel(IPanoramaNavigationService navigationService,
                    IPanoramaComposerStorage composerStorage)
            : base(navigationService, composerStorage)
        {
        }

        #endregion

        #region PanoramaXBaseViewModel

        public override System.Threading.Tasks.Task OnNavigatedTo(
            System.Windows.Navigation.NavigationMode mode,
            object parameter = null)
        {
            // Settings stay disabled for this step whatever the navigation mode or parameter.
            IsSettingsEnabled = false;

            // Without a NavigationParams parameter, Brackets and _navigationParam keep their
            // previous values; GoNext and SkipHDR dereference _navigationParam, so a first visit
            // needs this parameter.
            if (parameter is NavigationParams nav)
            {
                _navigationParam = nav;
                Brackets = _navigationParam.Brackets
                    .OrEmptyIfNull()
                    .Select(b => CreateBracketViewModel(b))
                    .ToObservableCollection();

                if (mode == System.Windows.Navigation.NavigationMode.New)
                {
                    // Copies are made from the already-copied Brackets, so the snapshot shares no
                    // bracket objects with the list the user edits.
                    _initialBrackets = Brackets.Select(b => CreateBracketViewModel(b)).ToList();
                    IsCanReset = false;

                    OnDataUpdated();
                }
            }

            // Runs on every navigation, including Back. If Brackets is still null, both
            // null-conditional checks compare null and yield false, so no hint shows.
            ValidateHintsAndButtons(Brackets);

            return System.Threading.Tasks.Task.CompletedTask;
        }

        public override void Reset()
        {
            if (_initialBrackets != null)
            {
                Brackets = _initialBrackets
                    .Select(b => CreateBracketViewModel(b))
                    .ToObservableCollection();

                // After a reset, every photo is marked selected again, whatever its selection
                // state was in the snapshot.
                Brackets.ForEachNullSafe(bracket => bracket.Images.ForEachNullSafe(image => image.IsSelected = true));

                IsCanReset = false;

                OnDataUpdated();

                ValidateHintsAndButtons(Brackets);
            }
        }

        protected override void GoNextCommandExecute()
        {
            // Passes the edited Brackets collection itself along with both the panorama and the
            // HDR settings.
            var param = new NavigationParams(Brackets, _navigationParam.Settings, _navigationParam.HDRSettings);
            _navigationService.Navigate(PanoramaViews.Projection, param);
        }

        protected override bool GoNextCommandCanExecute()
        {
            return !_notEnoughBrackets;
        }

        public virtual void SkipHDRCommandExecute()
        {
            // Bracket grouping is discarded: all photos from all brackets are ordered by
            // CaptureTime alone, and the HDR settings are left out of the parameters.
            var allImages = Brackets
                .SelectMany(bracket => bracket.Images)
                .Select(image => image.ImageModel)
                .OrderBy(imageModel => imageModel.CaptureTime)
                .ToList();

            var param = new NavigationParams(allImages, _navigationParam.Settings);
            _navigationService.Navigate(PanoramaViews.Projection, param);
        }

        public virtual void UpdateSelectionExecute()
        {
        }

        #endregion

        #region Private methods

        private IBracketViewModel CreateBracketViewModel(IBracketViewModel bracketView)
        {
            // The images go into a new SortedObservableCollection ordered by ItemEVComparer, so
            // each bracket keeps that order even after ManualAdd inserts into it.
            var bracketViewModel = new PanoramaBracketViewModel()
            {
                Images =
                    new SortedObservableCollection<IBracketExtensionItem>(bracketView.Images, new ItemEVComparer()),
                BracketName = bracketView.BracketName
            };
            return bracketViewModel;
        }

        private bool SkipHDRCommandCanExecute()
        {
            return !_noImages;
        }

        private void MoveImageCommandExecute(DragEventArgs args)
        {
            // Drag data is looked up under the full type name of PanoramaItemViewModel, so only
            // drags that store the payload under that key are accepted.
            if (!args.Data.GetDataPresent(typeof(PanoramaItemViewModel).FullName))

            {
                return;
            }

            var data = args.Data.GetData(typeof(PanoramaItemViewModel).FullName);
            if (!(data is PanoramaItemViewModel item))
            {
                return;
            }

            var sourceBracket =
                    Brackets.FirstOrDefault(b => b.Images.Any(i => i.Equals(item)));
            if (sourceBracket == null)
            {
                return;
            }

            if (!(args.Source is FrameworkElement source))
            {
                return;
            }

            // The drop target is the bracket bound as DataContext of the element that raised the
            // event, not of the original source.
            if (!(source.DataContext is IBracketViewModel targetBracket))
            {
                return;
            }

            // Nothing changes when the item is dropped on its own bracket or when ManualAdd
            // refuses it. The drag is still marked handled below.
            if (sourceBracket != targetBracket && targetBracket.ManualAdd(item))
            {
                sourceBracket.Images.Remove(item);

                if (sourceBracket.Images.Count == 0)
                {
                    Brackets.Remove(sourceBracket);
                }

                // This is also called for a source bracket that was just removed, but
                // UpdateBracketName skips brackets with no images.
                UpdateBracketName(sourceBracket);
                UpdateBracketName(targetBracket);

                ValidateHintsAndButtons(Brackets);

                IsCanReset = true;
                OnDataUpdated();

                if (args.Source is UIElement uiElement)
                {
                    // OnItemMoved is queued at Render priority, so it runs after the collection
                    // changes above have been laid out rather than inside the drop handler.
                    uiElement.Dispatcher.BeginInvoke(new Action(item.OnItemMoved), System.Windows.Threading.DispatcherPriority.Render);
                }
            }

            args.Handled = true;
        }

        private void RemoveItemCommandExecute(IBracketExtensionItem item)
        {
            if (Brackets.Any())
            {
                var bracket =
                    Brackets.FirstOrDefault(b => b.Images.Any(i => i.Equals(item)));

                // The photo's bracket is found by Equals, the same lookup the drop handler uses.
                bracket.Images.Remove(item);

                if (bracket.Images.Count == 0)
                {
                    // A bracket left empty is dropped, and when it was the last one the whole
                    // dialog is cancelled.
                    Brackets.Remove(bracket);
                    CloseIfAllDeleted();
                }
                else
                {
                    UpdateBracketName(bracket);
                }

                ValidateHintsAndButtons(Brackets);

                IsCanReset = true;
                OnDataUpdated();
            }
        }

        private void RemoveBracketCommandExecute(IBracketViewModel bracket)
        {
            Brackets.Remove(bracket);
            CloseIfAllDeleted();

            ValidateHintsAndButtons(Brackets);

            IsCanReset = true;
            // IsHdrSettingsEnabled is raised only here, not after photo removal or moves, so
            // anything it depends on changes only when a whole bracket goes.
            RaisePropertyChanged(nameof(IsHdrSettingsEnabled));
            OnDataUpdated();
        }

        private void CloseIfAllDeleted()
        {
            if (Brackets.Count == 0)
            {
                // Cancels the flow once the last bracket is gone, whether it went through photo or
                // bracket removal.
                OnCancel();
            }
        }

        private void UpdateBracketName(IBracketViewModel bracket)
        {
            if (bracket.Images?.Count > 0)
            {
                // The name comes from the middle image by index in the sorted order. With 3 images
                // this is index 1; with 4 it is index 2, the upper of the two middle ones.
                bracket.BracketName = bracket.Images[bracket.Images.Count / 2].Name;
            }
        }

        #region Hints

        protected void ValidateHintsAndButtons(IList<IBracketViewModel> brackets)
        {
            // With a null list this is false, because a lifted comparison with null yields false.
            _notEnoughBrackets = brackets?.Count <= 1;
            if (_notEnoughBrackets)
            {
                HintText = _notEnoughBracketsText;
            }

            // Counts photos across all brackets. For example, two brackets with 1 and 2 photos
            // give 3, which is not under 2.
            var imagesCount = brackets?.SelectMany(bracket => bracket.Images)?.Count();
            _noImages = imagesCount < 2;
            if (_noImages)
            {
                // Set after the bracket hint, so when both conditions hold (for example, one
                // bracket with one photo) this text wins. HintText is never cleared, only hidden
                // when neither holds.
                HintText = _noImagesText;
            }

            IsHintVisible = _noImages || _notEnoughBrackets;
            // The GoNext and SkipHDR guards read the flags set above, so their bound buttons have
            // to be told to query CanExecute again.
            GoNextCommand?.RaiseCanExecuteChanged();
            SkipHDRCommand?.RaiseCanExecuteChanged();
        }

        #endregion

        #endregion
    }
}
