/*
 * This view model shows one gallery image's flag, star rating, color label, edit and cloud-state
 * flags, virtual-copy number and RAW/JPG pairing for binding, and turns user clicks into commands
 * on the attributes command manager. Init copies the starting values from the image's DAM model
 * into the backing fields at construction, so no change notifications fire then. After that,
 * outside code must call the On...Updated, ...Changed and Update... methods to push new values
 * through the setters. The click handlers dispatch commands rather than set the bound properties,
 * so the view changes only when those update methods are called. The color menu is built lazily,
 * and OnColorUpdated keeps its check marks in sync.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Common.Localizer.Helpers;
using Common.UI.DataModels;
using Common.Infrastructure.MenuItems;
using Common.Infrastructure.Extensions;
using Common.MVVM;
using Luminar.DAM.Core.Interfaces.Gallery;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Infrastructure.Enums;
using Prism.Commands;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Infrastructure.Common;

namespace Luminar.DAM.Gallery.ViewModels
{
    public class GalleryImageAttributesViewModel : ObservableItem, IDisposable
    {
        /// <summary>
        /// Determines whether the instance has been disposed already.
        /// </summary>
        private volatile bool _disposed;

        #region Fields

        /// <summary>
        /// Both dependencies pass through OrThrowIfNull before they are stored here.
        /// </summary>
        private readonly IGalleryImageModel _galleryImageModel;
        private readonly IRawJpgPairManager _rawJpgPairManager;
        private ImageFlagType _imageFlag;
        private int _rating;
        private ImageColorType _imageColor;

        /// <summary>
        /// Init fills these fields once from the DAM model; if the model is null they keep their
        /// default values.
        /// </summary>
        private bool _wasEdited;
        private bool _isSupportedStateVersion;
        private bool _isTutorial;
        private RawJpgPairDisplayOptions _rawJpgMode;
        private RawJpgType _rawJpgType;

        private ObservableCollection<ICommonMenuItem> _colorsMenu;
        private readonly AttributesCommandManager _attributesCommandManager;
        private DelegateCommand _rejectCommand;
        private DelegateCommand<int?> _starClickCommand;
        private DelegateCommand _pickCommand;
        private DelegateCommand _editClickCommand;
        private DelegateCommand<ICommonMenuItem> _selectColorCommand;
        private DelegateCommand _moveToTrashCommand;
        private DelegateCommand<int?> _setRatingCommand;
        #endregion

        #region Properties

        /// <summary>
        /// Holds a zero-based index; the VirtualCopyIndex property adds one when read.
        /// </summary>
        private int _virtualCopyIndex;
        private bool _isVirtualCopy; 

        /// <summary>
        /// Each command is created on first access and then cached, so bindings always get the same
        /// instance.
        /// </summary>
        public DelegateCommand<int?> SetRatingCommand => _setRatingCommand ??= new DelegateCommand<int?>(SetRatingExecute);
        public DelegateCommand<int?> StarClickCommand => _starClickCommand ??= new DelegateCommand<int?>(StarClickCommandExecute);
        /// <summary>
        /// Reject and Pick report that they cannot execute for tutorial images, which Init marks by
        /// a TutorialId above zero.
        /// </summary>
        public DelegateCommand RejectCommand => _rejectCommand ??= new DelegateCommand(RejectExecute, () => !IsTutorial);
        public DelegateCommand PickCommand => _pickCommand ??= new DelegateCommand(PickExecute, () => !IsTutorial);
        public DelegateCommand EditClickCommand => _editClickCommand ??= new DelegateCommand(EditClickCommandExecute);
        public DelegateCommand<ICommonMenuItem> SelectColorCommand => _selectColorCommand ??= new DelegateCommand<ICommonMenuItem>(SelectColorExecute);
        public DelegateCommand MoveToTrashCommand => _moveToTrashCommand ??= new DelegateCommand(MoveToTrashExecute);

        /// <summary>
        /// Built on first access, and its items are checked against whatever ImageColor holds at
        /// that moment.
        /// </summary>
        public ObservableCollection<ICommonMenuItem> ColorsMenu => _colorsMenu ??= GetColorsContextMenu();

        #endregion

        public GalleryImageAttributesViewModel(IGalleryImageModel galleryImageModel, IRawJpgPairManager rawJpgPairManager, IDAMCommandMediatorContainer commandMediator)
        {
            _galleryImageModel = galleryImageModel.OrThrowIfNull(nameof(galleryImageModel));
            _rawJpgPairManager = rawJpgPairManager.OrThrowIfNull(nameof(rawJpgPairManager));
            _attributesCommandManager = commandMediator.AttributesCommands;
            // Init writes the backing fields directly rather than the properties, so no change
            // notifications fire during construction.
            Init();
        }

        /// <summary>
        /// Gives an empty string when the file name is null.
        /// </summary>
        public string Name => _galleryImageModel.FileName?.ToUpper() ?? string.Empty;

        public bool WasEdited
        {
            get => _wasEdited;
            set => SetProperty(ref _wasEdited, value);
        }

        public bool IsSupportedStateVersion
        {
            get => _isSupportedStateVersion;
            set => SetProperty(ref _isSupportedStateVersion, value);
        }

        public ImageColorType ImageColor
        {
            get => _imageColor;
            set => SetProperty(ref _imageColor, value);
        }

        public bool IsVirtualCopy
        {
            get => _isVirtualCopy;
            set => SetProperty(ref _isVirtualCopy, value);
        }

        /// <summary>
        /// The getter and setter use different bases: setting 0 reads back as 1. Values written
        /// here must therefore be zero-based, and a value read from here must not be written back
        /// unchanged.
        /// </summary>
        public int VirtualCopyIndex
        {
            get => _virtualCopyIndex + 1;
            set => SetProperty(ref _virtualCopyIndex, value);
        }

        public int Rating
        {
            get => _rating;
            set => SetProperty(ref _rating, value);
        }

        public ImageFlagType ImageFlag
        {
            get => _imageFlag;
            set => SetProperty(ref _imageFlag, value);
        }

        public RawJpgPairDisplayOptions RawJpgMode
        {
            get => _rawJpgMode;
            set => SetProperty(ref _rawJpgMode, value);
        }

        public bool IsTutorial
        {
            get => _isTutorial;
            set => SetProperty(ref _isTutorial, value);
        }

        public RawJpgType RawJpgType
        {
            get => _rawJpgType;
            set => SetProperty(ref _rawJpgType, value);
        }

        #region Methods
        private void Init()
        {
            var damModel = _galleryImageModel.DamModel;

            if (damModel != null)
            {
                _virtualCopyIndex = damModel.VirtualCopyIndex;
                _isVirtualCopy = damModel.IsVirtualCopy;
                _imageFlag = damModel.ImageFlag;
                _imageColor = damModel.ColorType;
                _rating = damModel.Rating;
                _wasEdited = damModel.GetImageWasEdited();
                _isSupportedStateVersion = damModel.GetIsSupportedCloudState();
                _rawJpgMode = _rawJpgPairManager.RawJpgPairDisplayOption;
                _rawJpgType = damModel.RawJpgType;
                _isTutorial = damModel.TutorialId > 0; // if TutorialId is greater than 0, it is a tutorial image
            }
        }

        public void UpdateVirtualCopyAttributes()
        {
            // Goes through the setters so bindings refresh; with no DAM model the index becomes 0
            // (shown as 1) and IsVirtualCopy becomes false.
            VirtualCopyIndex = _galleryImageModel.DamModel?.VirtualCopyIndex ?? 0;
            IsVirtualCopy = _galleryImageModel.DamModel?.IsVirtualCopy ?? false;
        }

        public void OnFlagUpdated(ImageFlagType imageFlag)
        {
            ImageFlag = imageFlag;
        }

        public void OnColorUpdated(ImageColorType imageColor)
        {
            ImageColor = imageColor;

            // ImageColor is set first, so if this access builds the menu for the first time, the
            // new items are already checked correctly before the loop runs.
            SetMenuItemsIsChecked(ColorsMenu, imageColor);
        }

        public void OnRatingUpdated(int rating)
        {
            if (Rating != rating)
            {
                Rating = rating;
            }
        }

        public void DamImageModelOnRawJpgTypeChanged(RawJpgType rawJpgType)
        {
            RawJpgType = rawJpgType;
        }

        public void RawJpgPairDisplayOptionChanged(RawJpgPairDisplayOptions rawJpgPairDisplayOptions)
        {
            RawJpgMode = rawJpgPairDisplayOptions;
        }

        private void SelectColorExecute(ICommonMenuItem menuItem)
        {
            // Menu items whose data is not an ImageColorType are ignored.
            if (menuItem.ItemData is ImageColorType colorType)
            {
                // ImageColor and the check marks are not changed here; they change only when
                // OnColorUpdated is called.
                _attributesCommandManager.SetColor.Execute(colorType);
            }
        }


        private void MoveToTrashExecute()
        {
            _attributesCommandManager.MoveToTrash.Execute();
        }

        // star button click behavior:
        // setting (or starting first) click then rating is set to star number that was cliked
        // clicking the star equal to the current rating lowers the rating by one

        private void StarClickCommandExecute(int? star)
        {
            // Clicking the star equal to the current rating lowers it by one. With rating 3,
            // clicking star 3 gives 2 and clicking star 5 gives 5; with rating 1, clicking star 1
            // gives 0. Nothing happens without a DAM model or a star number. The new value goes
            // out as a command and is also written straight to the DAM model, but the Rating
            // property changes only through OnRatingUpdated.
            var damModel = _galleryImageModel.DamModel;

            if (damModel != null && star.HasValue)
            {
                var numberStarButtonClick = star.Value;

                if (damModel.Rating == numberStarButtonClick)
                {
                    numberStarButtonClick--; 
                }

                SetNewRating(numberStarButtonClick);

                damModel?.SetRating(numberStarButtonClick);
            }
        }



        private void SetNewRating(int numberStarButtonClick)
        {
            // A multi-selected image sends only the number, so the command applies to the
            // selection. Otherwise the model and rating are sent as a tuple so that only this
            // image changes, and nothing is sent if the model is null.
            if (_galleryImageModel.IsMultiSelected)
            {
                _attributesCommandManager.SetRating.Execute(numberStarButtonClick);
            }
            else
            {
                var damModel = _galleryImageModel.DamModel;
                if (damModel != null)
                {
                    _attributesCommandManager.SetRatingWithoutSelection.Execute((damModel, numberStarButtonClick));
                }
            }
        }

        /// <summary>
        /// Unlike the star click, this always uses the selection-wide command and sets the given
        /// value as is, with no lowering.
        /// </summary>
        private void SetRatingExecute(int? rating)
        {
            if (rating.HasValue)
            {
                this._attributesCommandManager.SetRating.Execute(rating.Value);
            }
        }

        private void PickExecute()
        {
            // Toggles: Pick becomes None, while None or Reject becomes Pick.
            var imageFlag = ImageFlag == ImageFlagType.Pick ? ImageFlagType.None : ImageFlagType.Pick;

            SetFlag(imageFlag);
        }

        private void RejectExecute()
        {
            // Toggles: Reject becomes None, while None or Pick becomes Reject.
            var imageFlag = ImageFlag == ImageFlagType.Reject ? ImageFlagType.None : ImageFlagType.Reject;

            SetFlag(imageFlag);
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task, which both callers ignore. It
        /// branches between selection and single image in the same way as SetNewRating.
        /// </summary>
        private Task SetFlag(ImageFlagType imageFlag)
        {
            if (_galleryImageModel.IsMultiSelected)
            {
                this._attributesCommandManager.SetFlag.Execute(imageFlag);
            }
            else
            {
                var damModel = _galleryImageModel.DamModel;
                if (damModel != null)
                {
                    _attributesCommandManager.SetFlagWithoutSelection.Execute((damModel, imageFlag));
                }
            }

            return Task.CompletedTask;
        }

        private void EditClickCommandExecute()
        {
            _galleryImageModel.NavigateToSingleImageDevelopView();
        }

        public void OnImageStateChanged()
        {
            // Re-reads both states from the DAM model; with no model both become false.
            WasEdited = _galleryImageModel.DamModel?.GetImageWasEdited() ?? false;
            IsSupportedStateVersion = _galleryImageModel.DamModel?.GetIsSupportedCloudState() ?? false;
        }
        #endregion

        #region LegacyCode
        private ObservableCollection<ICommonMenuItem> GetColorsContextMenu()
        {
            // None and Purple get the empty default gesture text; the four other colors show "6"
            // to "9" as their gesture text.
            ICommonMenuItem menuItemNone = CreateColorsMenuItem(ImageColorType.None);
            ICommonMenuItem menuItemRed = CreateColorsMenuItem(ImageColorType.Red, "6");
            ICommonMenuItem menuItemYellow = CreateColorsMenuItem(ImageColorType.Yellow, "7");
            ICommonMenuItem menuItemGreen = CreateColorsMenuItem(ImageColorType.Green, "8");
            ICommonMenuItem menuItemBlue = CreateColorsMenuItem(ImageColorType.Blue, "9");
            ICommonMenuItem menuItemPurple = CreateColorsMenuItem(ImageColorType.Purple);

            // The items appear in the menu in the order they are added here.
            var menu = new ObservableCollection<ICommonMenuItem>
            {
                menuItemNone,
                menuItemRed,
                menuItemYellow,
                menuItemGreen,
                menuItemBlue,
                menuItemPurple
            };
            return menu;
        }

        private ICommonMenuItem CreateColorsMenuItem(ImageColorType colorType, string inputGestureText = "")
        {
            var iconSource = ImageColorConverter.ConvertColorTypeToImageSource(colorType);

            // Every item shares SelectColorCommand, so a click sends the item itself to
            // SelectColorExecute. The item's label is the enum name passed through Translate, and
            // its check mark reflects ImageColor when the item is built.
            var menuItem = new SelectableMenuItem(
                colorType,
                colorType.ToString().Translate(),
                SelectColorCommand,
                iconSource,
                11d,
                11d)
            {
                InputGestureText = inputGestureText,
                IsChecked = colorType == ImageColor
            };
            return menuItem;
        }

        private static void SetMenuItemsIsChecked(
            ICollection<ICommonMenuItem> items,
            object itemData)
        {
            // A null collection is ignored.
            if (items == null) return;

            foreach (var item in items)
            {
                // Each item whose data equals the given value is checked, and every other item is
                // cleared, including items with null data.
                var isCurrentSetting = item.ItemData?.Equals(itemData) ?? false;
                item.IsChecked = isCurrentSetting;
            }
        }
        #endregion

        /// <summary>
        /// Releases nothing. The first call only stops the finalizer from running, and every call
        /// marks the instance disposed.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                GC.SuppressFinalize(this);
            }

            _disposed = true;
        }

        /// <summary>
        /// Runs only when Dispose was never called, and its only effect is to set the disposed
        /// flag.
        /// </summary>
        ~GalleryImageAttributesViewModel()
        {
            Dispose();
        }
    }
}
