/*
 * Holds the flag, color label, star rating, edited state and raw/JPEG pairing values that one
 * gallery thumbnail shows, and turns clicks on them into calls on a shared set of attribute
 * commands. Init copies the starting values from the image's DAM model and the pair manager. Later
 * changes arrive through the On...Updated and ...Changed methods, which GalleryImageViewModel
 * calls from its model callbacks; these only set properties and raise change notifications. The
 * star and flag handlers check the image model's IsMultiSelected to choose between the command for
 * the whole selection and the WithoutSelection command, which receives this image's DAM model. The
 * color menu is built on first use and kept in step with ImageColor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.MenuItems;
using Common.Infrastructure.MenuItems.Abstract;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.MVVM.DataModels;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models.Xmp;
using Luminar.DAM.Gallery.Interfaces;
using Luminar.DAM.Infrastructure.Common;
using Luminar.DAM.Infrastructure.Constants;
using Luminar.DAM.Infrastructure.Enums;
using Prism.Commands;

namespace Luminar.DAM.Gallery.VIewModels
{
    /// <summary>
    /// Gallery image attributes view model
    /// </summary>
    public class GalleryImageAttributesViewModel : ObservableItem, IDisposable
    {
        #region Variables

        /// <summary>
        /// Set by Dispose; it only decides whether GC.SuppressFinalize is called.
        /// </summary>
        private volatile bool _disposed;

        /// <summary>
        /// Source of the DAM values read by Init and of IsMultiSelected, which decides which rating
        /// and flag commands run.
        /// </summary>
        private readonly IGalleryImageModel _galleryImageModel;

        private readonly IRawJpgPairManager _rawJpgPairManager;

        private ImageFlagType _imageFlag;

        private int _rating;

        private ImageColorType _imageColor;

        private bool _wasEdited;

        /// <summary>
        /// Copied from the pair manager at construction, then changed only through
        /// RawJpgPairDisplayOptionChanged.
        /// </summary>
        private RawJpgPairDisplayOptions _rawJpgMode;

        private RawJpgType _rawJpgType;

        /// <summary>
        /// Stays null until ColorsMenu is first read.
        /// </summary>
        private ObservableCollection<ICommonMenuItem> _colorsMenu;

        /// <summary>
        /// Command set taken from the mediator container; most user actions here are forwarded to
        /// one of its commands.
        /// </summary>
        private readonly AttributesCommandManager _attributesCommandManager;

        #endregion

        #region Commands

        private DelegateCommand _rejectCommand;
        private DelegateCommand<int?> _starClickCommand;
        private DelegateCommand _pickCommand;
        private DelegateCommand _setFlagClickCommand;
        private DelegateCommand _editClickCommand;
        private DelegateCommand<ICommonMenuItem> _selectColorCommand;
        private DelegateCommand _moveToTrashCommand;
        private DelegateCommand<int?> _setRatingCommand;

        /// <summary>
        /// Each command is created on first access and cached in its backing field, so every
        /// binding gets the same instance.
        /// </summary>
        public DelegateCommand<int?> SetRatingCommand => _setRatingCommand ??
            (_setRatingCommand = new DelegateCommand<int?>(SetRatingExecute));

        public DelegateCommand<int?> StarClickCommand => _starClickCommand ??
            (_starClickCommand = new DelegateCommand<int?>(StarClickCommandExecute));

        public DelegateCommand RejectCommand => _rejectCommand ?? (_rejectCommand = new DelegateCommand(RejectExecute));

        public DelegateCommand PickCommand => _pickCommand ?? (_pickCommand = new DelegateCommand(PickExecute));

        public DelegateCommand SetFlagClickCommand => _setFlagClickCommand ??
            (_setFlagClickCommand = new DelegateCommand(SetFlagCommandExecute));

        public DelegateCommand EditClickCommand => _editClickCommand ??
            (_editClickCommand = new DelegateCommand(EditClickCommandExecute));

        public DelegateCommand<ICommonMenuItem> SelectColorCommand => _selectColorCommand ??
            (_selectColorCommand = new DelegateCommand<ICommonMenuItem>(SelectColorExecute));

        public DelegateCommand MoveToTrashCommand => _moveToTrashCommand ??
            (_moveToTrashCommand = new DelegateCommand(MoveToTrashExecute));

        /// <summary>
        /// Each item's IsChecked is set from ImageColor when the menu is built, and afterwards only
        /// by OnColorUpdated.
        /// </summary>
        public ObservableCollection<ICommonMenuItem> ColorsMenu => _colorsMenu ?? (_colorsMenu = GetColorsContextMenu());

        #endregion

        #region Constructor and init methods

        public GalleryImageAttributesViewModel(IGalleryImageModel galleryImageModel, 
                                                IRawJpgPairManager rawJpgPairManager,
                                                IDAMCommandMediatorContainer commandMediator)
        {
            _galleryImageModel = galleryImageModel.OrThrowIfNull(nameof(galleryImageModel));
            _rawJpgPairManager = rawJpgPairManager.OrThrowIfNull(nameof(rawJpgPairManager));

            _attributesCommandManager = commandMediator.AttributesCommands;

            // Must run after both fields are assigned, because it reads from the image model and
            // the pair manager.
            Init();
        }

        private void Init()
        {
            // Writes the backing fields directly, so no change notifications fire during
            // construction.
            _imageFlag = _galleryImageModel.DamModel.ImageFlag;
            _imageColor = _galleryImageModel.DamModel.ColorType;
            _rating = _galleryImageModel.DamModel.Rating;
            // OnImageStateChanged calls the same method later to refresh this value.
            _wasEdited = _galleryImageModel.DamModel.GetImageWasEdited();
            _rawJpgMode = _rawJpgPairManager.RawJpgPairDisplayOption;
            _rawJpgType = _galleryImageModel.DamModel.RawJpgType;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Image file name in upper case
        /// </summary>
        public string Name => _galleryImageModel.FileName?.ToUpper() ?? string.Empty;

        /// <summary>
        /// Unlike ImageColor, Rating and the raw/JPEG properties, this setter and ImageFlag's raise
        /// PropertyChanged even when the value is unchanged.
        /// </summary>
        public bool WasEdited
        {
            get => _wasEdited;
            set
            {
                _wasEdited = value;
                RaisePropertyChanged(nameof(WasEdited));
            }
        }

        public ImageColorType ImageColor
        {
            get => _imageColor;
            set
            {
                if (_imageColor == value)
                {
                    return;
                }

                _imageColor = value;
                RaisePropertyChanged(nameof(ImageColor));
            }
        }

        public int Rating
        {
            get => _rating;
            set
            {
                if (_rating == value)
                {
                    return;
                }

                _rating = value;
                RaisePropertyChanged(nameof(Rating));
            }
        }

        public ImageFlagType ImageFlag
        {
            get => _imageFlag;
            set
            {
                _imageFlag = value;
                RaisePropertyChanged(nameof(ImageFlag));
            }
        }

        public RawJpgPairDisplayOptions RawJpgMode
        {
            get => _rawJpgMode;
            set
            {
                if (_rawJpgMode == value)
                {
                    return;
                }
                _rawJpgMode = value;
                RaisePropertyChanged(nameof(RawJpgMode));
            }
        }

        public RawJpgType RawJpgType
        {
            get => _rawJpgType;
            set
            {
                if (_rawJpgType == value)
                {
                    return;
                }
                _rawJpgType = value;
                RaisePropertyChanged(nameof(RawJpgType));
            }
        }

        #endregion

        #region Model updates

        /// <summary>
        /// The update methods only refresh the displayed values; none of them sends a command back.
        /// </summary>
        public void OnFlagUpdated(ImageFlagType imageFlag)
        {
            ImageFlag = imageFlag;
        }

        public void OnColorUpdated(ImageColorType imageColor)
        {
            ImageColor = imageColor;
            // Also re-marks the color menu so that only the item whose data equals the new color
            // is checked; reading ColorsMenu builds the menu if it does not exist yet.
            SetMenuItemsIsChecked(ColorsMenu, imageColor);
        }

        public void OnRatingUpdated(int rating)
        {
            Rating = rating;
        }

        public void DamImageModelOnRawJpgTypeChanged(RawJpgType rawJpgType)
        {
            RawJpgType = rawJpgType;
        }

        public void RawJpgPairDisplayOptionChanged(RawJpgPairDisplayOptions rawJpgPairDisplayOptions)
        {
            RawJpgMode = rawJpgPairDisplayOptions;
        }

        #endregion

        #region Commands handlers

        /// <summary>
        /// Menu items whose ItemData is not an ImageColorType are ignored.
        /// </summary>
        private void SelectColorExecute(ICommonMenuItem menuItem)
        {
            if (menuItem.ItemData is ImageColorType colorType)
            {
                _attributesCommandManager.SetColor.Execute(colorType);
            }
        }

        private void MoveToTrashExecute()
        {
            _attributesCommandManager.MoveToTrash.Execute();
        }

        /// <summary>
        /// A null star does nothing. Clicking the star equal to the current rating lowers it by
        /// one: with rating 3, star 3 gives 2 and star 5 gives 5, and star 1 on rating 1 gives 0.
        /// </summary>
        private void StarClickCommandExecute(int? star)
        {
            if (star.HasValue)
            {
                var ratingPressedByUser = star.Value;
                if (_galleryImageModel.DamModel.Rating == ratingPressedByUser)
                {
                    //same number was pressed two times. we should remove one star.
                    ratingPressedByUser--;
                }

                // The new value goes first to the rating command and then straight to this image's
                // DAM model.
                SetNewRating(ratingPressedByUser);
                _galleryImageModel.DamModel.SetRating(ratingPressedByUser);
            }
        }

        /// <summary>
        /// When multi-selected, the value goes to the selection-wide command; otherwise the
        /// WithoutSelection command receives a tuple of this image's DAM model and the value.
        /// </summary>
        private void SetNewRating(int numberStarButtonClick)
        {
            if (_galleryImageModel.IsMultiSelected)
            {
                _attributesCommandManager.SetRating.Execute(numberStarButtonClick);
            }
            else
            {
                _attributesCommandManager.SetRatingWithoutSelection.Execute((_galleryImageModel.DamModel, numberStarButtonClick));
            }
        }

        /// <summary>
        /// Unlike the star click, applies the value as given, with no toggle and no multi-selection
        /// check.
        /// </summary>
        private void SetRatingExecute(int? rating)
        {
            if (rating.HasValue)
            {
                _attributesCommandManager.SetRating.Execute(rating.Value);
            }
        }

        /// <summary>
        /// Toggle: Picked becomes Unknown, and any other flag, Rejected included, becomes Picked.
        /// </summary>
        private void PickExecute()
        {
            var imageFlag =
                ImageFlag == ImageFlagType.Picked ?
                    ImageFlagType.Unknown :
                    ImageFlagType.Picked;

            SetFlag(imageFlag);
        }

        /// <summary>
        /// Toggle: Rejected becomes Unknown, and any other flag, Picked included, becomes Rejected.
        /// </summary>
        private void RejectExecute()
        {
            var imageFlag =
                ImageFlag == ImageFlagType.Rejected ?
                    ImageFlagType.Unknown :
                    ImageFlagType.Rejected;

            SetFlag(imageFlag);
        }

        /// <summary>
        /// Routed like SetNewRating: the selection-wide command when multi-selected, otherwise the
        /// tuple command for this image only.
        /// </summary>
        private void SetFlag(ImageFlagType imageFlag)
        {
            if (_galleryImageModel.IsMultiSelected)
            {
                _attributesCommandManager.SetFlag.Execute(imageFlag);
            }
            else
            {
                _attributesCommandManager.SetFlagWithoutSelection.Execute((_galleryImageModel.DamModel, imageFlag));
            }
        }

        /// <summary>
        /// Navigates through the image model rather than the command manager.
        /// </summary>
        private void EditClickCommandExecute()
        {
            _galleryImageModel.NavigateToSingleImageDevelopView();
        }

        #endregion

        /// <summary>
        /// Re-reads the edited state from the DAM model; reached through GalleryImageViewModel's
        /// ImageStateChanged callback.
        /// </summary>
        public void OnImageStateChanged()
        {
            WasEdited = _galleryImageModel.DamModel.GetImageWasEdited();
        }

        /// <summary>
        /// Rejected is cleared to Unknown; any other flag goes through PickExecute, so Picked
        /// becomes Unknown and the rest become Picked.
        /// </summary>
        private void SetFlagCommandExecute()
        {
            if (ImageFlag == ImageFlagType.Rejected)
            {
                SetFlag(ImageFlagType.Unknown);
            }
            else
            {
                PickExecute();
            }
        }

        /// <summary>
        /// Get colors contexts menu
        /// </summary>
        /// <returns></returns>
        private ObservableCollection<ICommonMenuItem> GetColorsContextMenu()
        {
            // Unknown and Purple get no gesture text; the other four show the labels given here.
            var noColorMenuItem = CreateColorsMenuItem(ImageColorType.Unknown);
            var redMenuItem = CreateColorsMenuItem(ImageColorType.Red, "6");
            var yellowMenuItem = CreateColorsMenuItem(ImageColorType.Yellow, "7");
            var greenMenuItem = CreateColorsMenuItem(ImageColorType.Green, "8");
            var blueMenuItem = CreateColorsMenuItem(ImageColorType.Blue, "9");
            var purpleMenuItem = CreateColorsMenuItem(ImageColorType.Purple);

            // The collection order is the order in which the items are listed.
            return new ObservableCollection<ICommonMenuItem>
            {
                noColorMenuItem,
                redMenuItem,
                yellowMenuItem,
                greenMenuItem,
                blueMenuItem,
                purpleMenuItem
            };
        }

        private ICommonMenuItem CreateColorsMenuItem(ImageColorType colorType,
            string inputGestureText = "")
        {
            var iconImageSource = colorType.ConvertColorTypeToImageSource();
            // The label is the enum name passed through Translate, and IsChecked reflects
            // ImageColor at the moment the item is created.
            var menuItem = new MenuSelectableItem(colorType, colorType.ToString().Translate(),
                SelectColorCommand, iconImageSource,
                11d,
                11d)
            {
                InputGestureText = inputGestureText,
                IsChecked = colorType == ImageColor
            };
            return menuItem;
        }

        private void SetMenuItemsIsChecked(ICollection<ICommonMenuItem> items, object itemData)
        {
            if (items == null)
            {
                return;
            }
            foreach (var item in items)
            {
                // Items with null ItemData end up unchecked; boxed enum Equals matches only the
                // same ImageColorType value.
                var isChecked = item.ItemData?.Equals(itemData) ?? false;
                item.IsChecked = isChecked;
            }
        }

        #region IDispose

        /// <summary>
        /// Repeat calls skip GC.SuppressFinalize because the flag is already set.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                GC.SuppressFinalize(this);
            }

            _disposed = true;
        }

        ~GalleryImageAttributesViewModel()
        {
            Dispose();
        }
        #endregion
    }
}
