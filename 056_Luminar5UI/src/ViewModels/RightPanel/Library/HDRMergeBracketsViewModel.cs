/*
 * Manages the bracket groups of an HDR merge step. On navigation it copies the incoming brackets
 * into view models whose images stay ordered by ItemEVComparer, and on a New navigation it also
 * keeps a separate copy for Reset. The drag-and-drop and remove commands regroup images, then run
 * ValidateHintsAndButtons, set IsCanReset and call OnDataUpdated so the settings panel and the
 * Next button follow each change. The settings view model must be supplied through UpdateSettings
 * before data updates, loading or Next, because those paths read it without a null check. Next
 * passes the current brackets, plus settings built from that view model, to the processing view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Navigation;
using Common.Core.MiplModels;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Dialogs.Messages;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.MVVM.Mvvm;
using Common.Web.Helpers;
using Luminar.DAM.Api.Misc;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Library.CapturesAlbum;
using Luminar.UI.Interfaces;
using Luminar.UI.Models;
using Luminar.UI.Models.Navigation;
using Luminar.UI.PanoramaServices;
using Luminar.UI.SharedModels;
using Luminar.UI.ViewModels.Dialogs;
using Luminar5.UI.Models.Panorama.HDRPanorama;
using Luminar5.UI.ViewModels.RightPanel.Library.HDRMerge;
using Prism.Commands;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Library
{
    /// <summary>
    /// Provides brackets data to selected and show them on UI
    /// </summary>
    public class HdrMergeBracketsViewModel : BaseNavigationViewModel
    {
        private readonly IHdrMergeNavigationService _hdrNavigationService;
        private readonly HdrWrapper _wrapper;
        private readonly IDialogCreator _dialogCreator;
        private readonly IApplicationInfo _applicationInfo;
        private ObservableCollection<IBracketViewModel> _brackets;
        private DelegateCommand<IBracketExtensionItem> _removePhotoCommand;
        private DelegateCommand<DragEventArgs> _addBracketCommand;
        private DelegateCommand<IBracketViewModel> _removeBracketCommand;
        private DelegateCommand<DragEventArgs> _moveImagePreviewCommand;
        private DelegateCommand _updateSelectionCommand;
        private HdrMergeNavigationParams _navigationParam;
        private bool _isHintVisible;
        private string _hintText;
        /// <summary>
        /// Snapshot taken only on a New navigation. Reset copies from it again, so repeated resets
        /// keep returning the same grouping.
        /// </summary>
        private List<IBracketViewModel> _initialBrackets;
        private bool _notEnoughBrackets;
        private bool _isDragging;
        /// <summary>
        /// Supplied through UpdateSettings rather than the constructor, so it stays null until that
        /// call.
        /// </summary>
        private HdrMergeSettingsViewModel _settings;

        /// <summary>
        /// Each command is created on first access and cached in its backing field.
        /// </summary>
        public DelegateCommand<IBracketExtensionItem> RemovePhotoCommand =>
            _removePhotoCommand ?? (_removePhotoCommand = new DelegateCommand<IBracketExtensionItem>(RemoveItemCommandExecute));

        public DelegateCommand<IBracketViewModel> RemoveBracketCommand =>
            _removeBracketCommand ?? (_removeBracketCommand = new DelegateCommand<IBracketViewModel>(RemoveBracketCommandExecute));

        public DelegateCommand<DragEventArgs> AddBracketCommand => _addBracketCommand ?? (_addBracketCommand = new DelegateCommand<DragEventArgs>(AddBracketCommandExecute));

        public DelegateCommand<DragEventArgs> MoveImageCommand => _moveImagePreviewCommand ?? (_moveImagePreviewCommand = new DelegateCommand<DragEventArgs>(MoveImageCommandExecute));

        public DelegateCommand UpdateSelectionCommand => _updateSelectionCommand ?? (_updateSelectionCommand = new DelegateCommand(UpdateSelectionExecute));

        /// <summary>
        /// True with two or more brackets, or with one bracket holding at least two images. False
        /// when Brackets is null or empty.
        /// </summary>
        public override bool IsHdrSettingsEnabled => !Brackets.IsNullOrEmpty() && (Brackets.Count > 1 || Brackets.First().Images.Count > 1);

        public override bool IsNotSingleBracket => Brackets?.Count > 1;

        public ObservableCollection<IBracketViewModel> Brackets
        {
            get => _brackets;
            set => SetProperty(ref _brackets, value);
        }

        public bool IsHintVisible
        {
            get => _isHintVisible;
            set => SetProperty(ref _isHintVisible, value);
        }

        public bool IsDragging
        {
            get => _isDragging;
            set => SetProperty(ref _isDragging, value);
        }

        public string HintText
        {
            get => _hintText;
            set => SetProperty(ref _hintText, value);
        }

        public HdrMergeBracketsViewModel(IHdrMergeNavigationService navigationService, HdrWrapper wrapper, IDialogCreator dialogCreator, IApplicationInfo applicationInfo) : base(navigationService)
        {
            _hdrNavigationService = navigationService;
            _wrapper = wrapper;
            _dialogCreator = dialogCreator;
            _applicationInfo = applicationInfo;
        }

        /// <summary>
        /// The busy state covers the await on the asynchronous bracket stream. If the parameter is
        /// not HdrMergeNavigationParams, Brackets keeps its previous value, but the hint and the
        /// Next button are still revalidated.
        /// </summary>
        public override async Task OnNavigatedTo(NavigationMode mode, object parameter = null)
        {
            IsBusy = true;
            IsSettingsEnabled = true;

            if (parameter is HdrMergeNavigationParams hdrMergeNavigationParams)
            {
                _navigationParam = hdrMergeNavigationParams;
                Brackets = new ObservableCollection<IBracketViewModel>();

                await foreach (IBracketViewModel bracket in _navigationParam.Brackets)
                {
                    // Each incoming bracket is rewrapped in a new BracketViewModel, so its images
                    // are re-sorted with ItemEVComparer whatever their incoming order.
                    Brackets.Add(new BracketViewModel
                    {
                        Images = new SortedObservableCollection<IBracketExtensionItem>(bracket.Images, new ItemEVComparer()),
                        BracketName = bracket.BracketName
                    });
                }

                // Only a fresh navigation records the initial grouping and clears the reset state.
                // Returning to the view in another mode, such as Back, keeps the earlier snapshot.
                if (mode == NavigationMode.New)
                {
                    // CreateBracketViewModel builds new collections, so later moves in Brackets do
                    // not change the snapshot's bracket lists. The image items themselves are the
                    // same objects in both.
                    _initialBrackets = Brackets.Select(b => CreateBracketViewModel(b)).ToList();
                    IsCanReset = false;
                    RaisePropertyChanged(nameof(IsHdrSettingsEnabled));
                    OnDataUpdated();
                }
            }

            IsBusy = false;
            ValidateHintsAndButtons(Brackets);
        }

        private IBracketViewModel CreateBracketViewModel(IBracketViewModel bracketView)
        {
            return new BracketViewModel
            {
                Images = new SortedObservableCollection<IBracketExtensionItem>(bracketView.Images, new ItemEVComparer()),
                BracketName = bracketView.BracketName
            };
        }

        public override void Reset()
        {
            // There is nothing to restore until a New navigation has recorded a snapshot.
            if (_initialBrackets == null)
            {
                return;
            }
            // Copies from the snapshot instead of assigning it, so _initialBrackets stays usable
            // for the next reset. Every restored image is then marked selected.
            Brackets = _initialBrackets.Select(b => CreateBracketViewModel(b)).ToObservableCollection();
            Brackets.ForEachNullSafe(bracket =>
            {
                bracket.Images.ForEachNullSafe(image =>
                {
                    image.IsSelected = true;
                });
            });
            IsCanReset = false;
            RaisePropertyChanged(nameof(IsHdrSettingsEnabled));
            OnDataUpdated();
            ValidateHintsAndButtons(Brackets);
        }

        /// <summary>
        /// Calls base.OnCancel directly, so the RaiseCancel in this class's OnCancel override is
        /// not raised here. Instead the cancel-processing event and an analytics event listing
        /// every image Guid are sent.
        /// </summary>
        public override void RemoveAllImages()
        {
            _hdrNavigationService.RaiseCancelProcessing();
            var allItem = Brackets.SelectMany(x => x.Images.Select(y => y.ImageModel.Guid)).ToList();
            Analytics.Send(AnalyticsEventsEnum.LA_HDR_Merge_Cancel_RemoveAll, allItem); 
            base.OnCancel();
        }

        protected override void GoNextCommandExecute()
        {
            // Settings are disabled before navigating to the processing view.
            IsSettingsEnabled = false;
            HdrMergeProcessingNavigationParams hdrMergeProcessingNavigationParams =
                new HdrMergeProcessingNavigationParams(Brackets.ToAsyncEnumerable(), GetHdrSettings());
            _navigationService.Navigate(HdrMergeViews.Processing, hdrMergeProcessingNavigationParams);
        }

        /// <summary>
        /// Copies the user's choices from _settings. SingleImageHDR and Denoise are always set to
        /// true, whatever the settings view shows.
        /// </summary>
        private HdrMergeProcessingSettings GetHdrSettings()
        {
            var result = new HdrMergeProcessingSettings();
            result.AutoAlignment = _settings.AutoAlignment;
            result.ChromaticAberrations = _settings.ChromaticAberrationReduction;
            result.LensCorrection = _settings.LensCorrection;
            result.Deghost = _settings.GhostReduction;
            result.DeghostCommonReference = _settings.GetSelectedReferenceImagesEv();
            result.DeghostReferenceImageIndex = _settings.GetReferenceItemIndex();
            result.DeghostAmount = _settings.GetAmount();
            result.SingleImageHDR = true;
            result.Denoise = true;

            return result;
        }

        protected override bool GoNextCommandCanExecute()
        {
            return !_notEnoughBrackets;
        }

        protected override void OnCancel()
        {
            _hdrNavigationService.RaiseCancel();
            base.OnCancel();
        }

        /// <summary>
        /// Does nothing here. It is virtual so a derived view model can react to selection updates.
        /// </summary>
        public virtual void UpdateSelectionExecute()
        {
        }

        protected override void OnDataLoaded()
        {
            _settings.OnDataLoaded();
        }

        private void MoveImageCommandExecute(DragEventArgs args)
        {
            // The drag payload is looked up by the full type name string, so only data stored
            // under that format is accepted.
            if (!args.Data.GetDataPresent(typeof(HdrMergeItemViewModel).FullName))
            {
                return;
            }

            object data = args.Data.GetData(typeof(HdrMergeItemViewModel).FullName);
            if (!(data is HdrMergeItemViewModel item))
            {
                return;
            }

            // The source is the first bracket holding an item equal to the dragged one. A drop of
            // an item that is in no bracket ends here.
            IBracketViewModel sourceBracket = Brackets.FirstOrDefault(b => b.Images.Any(i => i.Equals(item)));

            if (sourceBracket == null)
            {
                return;
            }

            if (!(args.Source is FrameworkElement uiElement))
            {
                return;
            }

            // The target bracket comes from the DataContext of the element that raised the drop.
            var targetBracket = uiElement.DataContext as IBracketViewModel;
            if (targetBracket == null)
            {
                return;
            }

            // The path check runs on the target's images plus the dragged one before anything
            // changes, so an error leaves both brackets untouched.
            var imageModels = targetBracket.Images.Select(x => x.ImageModel).ToList();
            imageModels.Add(item.ImageModel);
            var error = _wrapper.GetPathsErrorOnManualAdd(imageModels);
            if (!string.IsNullOrEmpty(error))
            {
                ShowError(error);
                return;
            }

            // Dropping inside the same bracket changes nothing, but the event is still marked
            // handled.
            if (sourceBracket != targetBracket)
            {
                // The source bracket is changed only when the target accepted the item through
                // ManualAdd.
                var manualAdd = targetBracket.ManualAdd(item);
                if (manualAdd)
                {
                    sourceBracket.Images.Remove(item);

                    // An emptied source bracket is removed from the list. Renaming it afterwards
                    // has no effect because its image count is zero.
                    if (sourceBracket.Images.Count == 0)
                    {
                        Brackets.Remove(sourceBracket);
                    }

                    UpdateBracketName(sourceBracket);
                    UpdateBracketName(targetBracket);
                    ValidateHintsAndButtons(Brackets);
                    IsCanReset = true;
                    RaisePropertyChanged(nameof(IsHdrSettingsEnabled));
                    OnDataUpdated();

                    if (args.Source is UIElement mainUiElement)
                    {
                        // OnItemMoved is queued at Render priority, so Moved fires after this
                        // handler returns rather than during the drop.
                        mainUiElement.Dispatcher.BeginInvoke(item.OnItemMoved, System.Windows.Threading.DispatcherPriority.Render);
                    }
                }
            }

            args.Handled = true;
        }

        private IEnumerable<string> GetImagesNames()
        {
            var names = new List<string>();
            foreach (IBracketExtensionItem image in (Brackets.FirstOrDefault()?.Images).OrEmptyIfNull())
            {
                // Names come from the first bracket only. For example, a file named IMG_01 with EV
                // 1.5 gives "IMG_01 (+1.5)", EV -2 gives "(-2.0)" and EV 0 gives "(0.0)".
                names.Add($"{Path.GetFileNameWithoutExtension(image.ImagePath)} ({image.EV:+0.0;-0.0;0.0})");
            }
            return names;
        }

        /// <summary>
        /// If this removes the last bracket, CloseIfAllDeleted cancels the view before the
        /// remaining updates run.
        /// </summary>
        private void RemoveBracketCommandExecute(IBracketViewModel bracket)
        {
            Brackets.Remove(bracket);
            CloseIfAllDeleted();
            ValidateHintsAndButtons(Brackets);
            IsCanReset = true;
            RaisePropertyChanged(nameof(IsHdrSettingsEnabled));
            OnDataUpdated();
        }

        private void AddBracketCommandExecute(DragEventArgs args)
        {
            // Unlike MoveImageCommand, the payload here is read by Type rather than by type name
            // string.
            if (args.Data.GetData(typeof(HdrMergeItemViewModel)) is HdrMergeItemViewModel item)
            {
                if (args.Source is FrameworkElement uiElement)
                {
                    if (uiElement.DataContext is BracketViewModel bracket)
                    {
                        // Dropping a single-image bracket's own item onto it would recreate the
                        // same bracket, so the drop is ignored.
                        if (bracket.Images?.Count == 1 && bracket.Images[0] == item)
                        {
                            return;
                        }

                        int index = Brackets.IndexOf(bracket) + 1;
                        if (index < Brackets.Count)
                        {
                            // Likewise, if the bracket right after the target already holds only
                            // this item, that split already exists.
                            if (Brackets[index].Images?.Count == 1 && Brackets[index].Images.Contains(item))
                            {
                                return;
                            }
                        }


                        RemoveItem(item);
                        // The index is recomputed because RemoveItem can delete an earlier, now
                        // empty bracket. Example: with brackets [A(x), B, C], x dropped onto B
                        // first gives index 2. RemoveItem then drops A, B moves to index 0, and
                        // the new bracket is inserted at 1, right after B.
                        index = Brackets.IndexOf(bracket) + 1;
                        var newBracket = new BracketViewModel();
                        newBracket.Add(item);
                        newBracket.BracketName = item.Name;
                        Brackets.Insert(index, newBracket);

                        if (args.Source is UIElement mainUiElement)
                        {
                            mainUiElement.Dispatcher.BeginInvoke(item.OnItemMoved, System.Windows.Threading.DispatcherPriority.Render);
                        }
                    }
                }
            }

            // These updates run even when the payload or the target did not match, but not after
            // the two early returns above.
            ValidateHintsAndButtons(Brackets);
            IsCanReset = true;
            OnDataUpdated();
        }

        private void RemoveItemCommandExecute(IBracketExtensionItem item)
        {
            RemoveItem(item);
            CloseIfAllDeleted();
            ValidateHintsAndButtons(Brackets);
            IsCanReset = true;
            OnDataUpdated();
        }

        protected override void OnDataUpdated()
        {
            // The settings file list is refreshed only when exactly one bracket remains, and it
            // then lists that bracket's images.
            if (Brackets?.Count == 1)
            {
                _settings.InitFilesList(GetImagesNames());
            }

            base.OnDataUpdated();
        }

        /// <summary>
        /// Removes the item from the first bracket containing it. An emptied bracket is dropped;
        /// otherwise the bracket is renamed after its new middle image.
        /// </summary>
        private void RemoveItem(IBracketExtensionItem item)
        {
            if (!Brackets.Any())
            {
                return;
            }

            var bracketToModify = Brackets.FirstOrDefault(b => b.Images.Contains(item));

            bracketToModify.Images.Remove(item);
            if (bracketToModify.Images.Count == 0)
            {
                Brackets.Remove(bracketToModify);
            }
            else
            {
                UpdateBracketName(bracketToModify);
            }
        }

        private void CloseIfAllDeleted()
        {
            // Losing the last bracket is treated as a cancel, which goes through the OnCancel
            // override and raises the navigation service's cancel event.
            if (Brackets.Count == 0)
            {
                OnCancel();
            }
        }

        protected void ValidateHintsAndButtons(IList<IBracketViewModel> brackets)
        {
            // Hides the hint and asks the Next command to re-query GoNextCommandCanExecute.
            IsHintVisible = false;
            GoNextCommand?.RaiseCanExecuteChanged();
        }

        private void UpdateBracketName(IBracketViewModel bracket)
        {
            if (bracket.Images?.Count > 0)
            {
                // Names the bracket after the image at index Count/2 of its ordered list. With 3
                // images that is index 1, with 4 it is index 2, and with 1 it is index 0.
                bracket.BracketName = bracket.Images[bracket.Images.Count / 2].Name;
            }
        }

        public void UpdateSettings(HdrMergeSettingsViewModel settings)
        {
            _settings = settings;
        }

        public void ShowError(string error)
        {
            // The message box is titled with the application name and shows the error text after
            // Translate.
            _dialogCreator.MessageBox.Show(_applicationInfo.AppName, error.Translate());
        }
    }
}
