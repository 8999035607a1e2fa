/*
 * Keeps the bottom-panel state of one gallery image (flag, rating, color label, edit and cloud
 * state, virtual-copy index) and turns user clicks into attribute commands. The constructor copies
 * the image's DAM model into backing fields once. After that, the owner pushes changes in through
 * UpdateUserAttributes, UpdateVirtualCopyAttributes, OnImageStateChanged and the On...Updated
 * methods. User actions never write the shown values directly. They go to the shared
 * AttributesCommandManager, which gets the selection-wide command when the image is multi-selected
 * and otherwise the single-image command carrying this image's DAM model. The color menu is built
 * lazily, and its check marks follow ImageColor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Gallery.Attributes;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Models;
using Common.Infrastructure.Mediators.CommandManagers;
using Common.Core.Logger;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.UI.DataModels;
using Common.Infrastructure.MenuItems;
using Common.Web.Helpers;
using Luminar.DAM.Core.Interfaces.Gallery;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Common;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.DAM.Infrastructure.Extensions;
using Prism.Commands;

namespace Luminar.UI.ViewModels.BottomPanel;

/// <summary>
/// Gallery image attributes. Contain bottom panel bindings to all image attributes ui elements.
/// </summary>
public class GalleryImageAttributesViewModel : ObservableItem, IDisposable
{
   /// <summary>
   /// Set by Dispose, so finalization is suppressed only on the first call.
   /// </summary>
   private volatile bool _disposed;
   private readonly IGalleryImageModel _galleryImageModel;

   #region Models bindings variables

   private ImageFlagType _imageFlag;
   private int _rating;
   private ImageColorType _imageColor;
   private bool _wasEdited;
   private bool _isSupportedStateVersion;
   private bool _isTutorial;
   private ObservableCollection<ICommonMenuItem> _colorsMenu;
   /// <summary>
   /// Shared command manager taken from the mediator; every flag, rating, color and trash action
   /// runs through it instead of changing this view model's fields.
   /// </summary>
   private readonly AttributesCommandManager _attributesCommandManager;

   #endregion

   #region Command Bindings

   private DelegateCommand _rejectCommand;
   private DelegateCommand<int?> _starClickCommand;
   private DelegateCommand _pickCommand;
   private DelegateCommand _editClickCommand;
   private DelegateCommand<ICommonMenuItem> _selectColorCommand;
   private DelegateCommand _moveToTrashCommand;
   private DelegateCommand<int?> _setRatingCommand;

   /// <summary>
   /// Sends the given rating unchanged, always through the selection-wide command, unlike
   /// StarClickCommand, which toggles and picks a command by selection state.
   /// </summary>
   public DelegateCommand<int?> SetRatingCommand => _setRatingCommand ??= new DelegateCommand<int?>(SetRatingExecute);
   public DelegateCommand<int?> StarClickCommand => _starClickCommand ??= new DelegateCommand<int?>(StarClickCommandExecute);
   /// <summary>
   /// Pick and reject stay disabled while the image belongs to a tutorial, that is while its
   /// TutorialId is above zero at construction.
   /// </summary>
   public DelegateCommand RejectCommand =>
      _rejectCommand ??= new DelegateCommand(RejectExecute, () => !IsTutorial);
   public DelegateCommand PickCommand =>
      _pickCommand ??= new DelegateCommand(PickExecute, () => !IsTutorial);
   public DelegateCommand EditClickCommand => _editClickCommand ??= new DelegateCommand(EditClickCommandExecute);
   public DelegateCommand<ICommonMenuItem> SelectColorCommand => _selectColorCommand ??= new DelegateCommand<ICommonMenuItem>(SelectColorExecute);
   public DelegateCommand MoveToTrashCommand => _moveToTrashCommand ??= new DelegateCommand(MoveToTrashExecute);
   /// <summary>
   /// Created on first read. OnColorUpdated reads it too, so a color update builds the menu if the
   /// view has not done so yet.
   /// </summary>
   public ObservableCollection<ICommonMenuItem> ColorsMenu => _colorsMenu ??= GetColorsContextMenu();

   #endregion

   public GalleryImageAttributesViewModel(IGalleryImageModel galleryImageModel, IDAMCommandMediatorContainer commandMediator)
   {
      // Fails at construction on a null image model, so later members use _galleryImageModel
      // without checks.
      _galleryImageModel = galleryImageModel.OrThrowIfNull(nameof(galleryImageModel));
      _attributesCommandManager = commandMediator.AttributesCommands;

      Init();
   }

   /// <summary>
   /// Upper-cased file name, or an empty string when the model has no file name.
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

   private bool _isVirtualCopy;
   public bool IsVirtualCopy
   {
      get => _isVirtualCopy;
      set
      {
         SetProperty(ref _isVirtualCopy, value);
      }
   }

   private int _virtualCopyIndex;
   public int VirtualCopyIndex
   {
      // Stored zero-based and shown one-based: a model index of 0 reads as 1, and a set of 2 reads
      // back as 3.
      get => _virtualCopyIndex + 1;
      set
      {
         SetProperty(ref _virtualCopyIndex, value);
      }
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

   public bool IsTutorial
   {
      get => _isTutorial;
      set => SetProperty(ref _isTutorial, value);
   }

   private void Init()
   {
      // Fields are written directly, so no change notifications are raised during construction;
      // with no DAM model every attribute keeps its default.
      var model = _galleryImageModel.DamModel;

      if (model != null)
      {
         _virtualCopyIndex = model.VirtualCopyIndex;
         _isVirtualCopy = model.IsVirtualCopy;
         _imageFlag = model.ImageFlag;
         _imageColor = model.ColorType;
         _rating = model.Rating;
         _wasEdited = model.GetImageWasEdited();
         _isSupportedStateVersion = model.GetIsSupportedCloudState();
         // Any positive tutorial id marks the image as tutorial content.
         _isTutorial = model.TutorialId > 0;
      }
   }

   public void UpdateVirtualCopyAttributes()
   {
      // Falls back to index 0 and not a virtual copy when the DAM model is null.
      VirtualCopyIndex = _galleryImageModel.DamModel?.VirtualCopyIndex ?? 0;
      IsVirtualCopy = _galleryImageModel.DamModel?.IsVirtualCopy ?? false;
   }

   public void UpdateUserAttributes()
   {
      var damModel = _galleryImageModel.DamModel;

      if (damModel != null)
      {
         // Re-reads all three user attributes from the DAM model; nothing changes when the model
         // is null.
         OnRatingUpdated(damModel.Rating);
         OnFlagUpdated(damModel.ImageFlag);
         OnColorUpdated(damModel.ColorType);
      }
   }

   public void OnFlagUpdated(ImageFlagType imageFlag)
   {
      ImageFlag = imageFlag;
   }

   public void OnColorUpdated(ImageColorType imageColor)
   {
      ImageColor = imageColor;
      // Moves the check mark to the matching color item so the menu agrees with the new value.
      SetMenuItemsIsChecked(ColorsMenu, imageColor);
   }

   public void OnRatingUpdated(int rating)
   {
      // Skips the setter when the rating is unchanged.
      if (Rating != rating)
      {
         Rating = rating;
      }
   }

   private void SelectColorExecute(ICommonMenuItem menuItem)
   {
      // Menu items whose data is not an ImageColorType are ignored.
      if (menuItem.ItemData is ImageColorType colorType)
      {
         _attributesCommandManager.SetColor.Execute(colorType);
      }
   }

   private void MoveToTrashExecute()
   {
      _attributesCommandManager.MoveToTrash.Execute();
   }

   private void StarClickCommandExecute(int? star)
   {
      var damModel = _galleryImageModel.DamModel;
      // Nothing happens without a DAM model or a star number.
      if (damModel is null || star is null) return;

      var numberStarButtonClick = star.Value;

      // If the star number clicked is the same as the rating -> lower the rating by one
      if (damModel.Rating == numberStarButtonClick)
      {
         numberStarButtonClick--;
      }

      // Example: with a rating of 3, clicking star 3 sends 2 and clicking star 5 sends 5; clicking
      // star 1 on a 1-star image sends 0, which clears the rating.
      SetNewRating(numberStarButtonClick);
      damModel?.SetRating(numberStarButtonClick);
   }

   private void SetNewRating(int numberStarButtonClick)
   {
      // A multi-selection gets the rating applied to the whole selection; a single image passes
      // its own DAM model with the value as a tuple.
      if (_galleryImageModel.IsMultiSelected)
      {
         _attributesCommandManager.SetRating.Execute(numberStarButtonClick);
      }
      else
      {
         var damModel = _galleryImageModel.DamModel;
         if (damModel is not null)
         {
            _attributesCommandManager.SetRatingWithoutSelection.Execute((damModel, numberStarButtonClick));
         }
      }
      // Analytics are sent only for a positive rating, so clearing to 0 is not reported.
      if (numberStarButtonClick > 0)
      {
         Analytics.Send(AnalyticsEventsEnum.SetRating, numberStarButtonClick);
      }
   }

   private void SetRatingExecute(int? rating)
   {
      if (rating.HasValue)
      {
         _attributesCommandManager.SetRating.Execute(rating.Value);
      }
   }

   private void PickExecute()
   {
      // Toggles pick: Flagged goes to None, while None or Rejected goes to Flagged.
      var pickFlag = ImageFlag == ImageFlagType.Flagged
         ? ImageFlagType.None
         : ImageFlagType.Flagged;

      SetFlag(pickFlag);

      // Only setting the pick is reported to analytics, not removing it.
      if (pickFlag == ImageFlagType.Flagged)
      {
         Analytics.Send(AnalyticsEventsEnum.SetPick);
      }
   }

   private void RejectExecute()
   {
      // Toggles reject the same way: Rejected goes to None, and anything else goes to Rejected.
      var rejectFlag = ImageFlag == ImageFlagType.Rejected
         ? ImageFlagType.None
         : ImageFlagType.Rejected;

      SetFlag(rejectFlag);

      if (rejectFlag == ImageFlagType.Rejected)
      {
         Analytics.Send(AnalyticsEventsEnum.SetReject);
      }
   }

   private Task SetFlag(ImageFlagType imageFlag)
   {
      // Several selected images get the selection-wide flag command. Otherwise the flag goes only
      // to this image's DAM model, and nothing is sent if that model is null.
      if (_galleryImageModel.IsMultiSelected)
      {
         _attributesCommandManager.SetFlag.Execute(imageFlag);
         return Task.CompletedTask;
      }

      var damModel = _galleryImageModel.DamModel;

      if (damModel != null)
      {
         _attributesCommandManager.SetFlagWithoutSelection.Execute((damModel, imageFlag));
      }

      return Task.CompletedTask;
   }

   private void EditClickCommandExecute()
   {
      // Opens this image in the single-image view.
      _galleryImageModel.NavigateToSingleImage();
   }

   #region Public Methods

   /// <summary>
   /// Update the WasEdited and CloudState after an image has been edited/saved in the Edit view
   /// </summary>
   public void OnImageStateChanged()
   {
      // Both values fall back to false when the DAM model is null.
      WasEdited = _galleryImageModel.DamModel?.GetImageWasEdited() ?? false;
      IsSupportedStateVersion = _galleryImageModel.DamModel?.GetIsSupportedCloudState() ?? false;
   }

   private void SetFlagCommandExecute()
   {
      // Toggles between Flagged and None through SetFlag, without sending analytics.
      if (ImageFlag == ImageFlagType.Flagged)
      {
         SetFlag(ImageFlagType.None);
         return;
      }

      SetFlag(ImageFlagType.Flagged);
   }

   private void SetRejectCommandExecute()
   {
      if (ImageFlag == ImageFlagType.Rejected)
      {
         SetFlag(ImageFlagType.None);
         return;
      }

      SetFlag(ImageFlagType.Rejected);
   }

   #endregion

   #region Color Context Menu

   private ObservableCollection<ICommonMenuItem> GetColorsContextMenu()
   {
      var noColor = CreateColorsMenuItem(ImageColorType.Uncolored);
      // Red through blue carry the shortcut labels 6 to 9; uncolored and purple get none.
      var red = CreateColorsMenuItem(ImageColorType.Red, "6");
      var yellow = CreateColorsMenuItem(ImageColorType.Yellow, "7");
      var green = CreateColorsMenuItem(ImageColorType.Green, "8");
      var blue = CreateColorsMenuItem(ImageColorType.Blue, "9");
      var purple = CreateColorsMenuItem(ImageColorType.Purple);

      // Menu order is fixed: no color first, then red, yellow, green, blue, purple.
      return [noColor, red, yellow, green, blue, purple];
   }

   private ICommonMenuItem CreateColorsMenuItem(ImageColorType colorType, string inputGestureText = "")
   {
      // Each item gets a color icon, a label translated from the enum name and SelectColorCommand
      // as its action. It starts checked when it matches the current ImageColor.
      var icon = ImageColorConverter.ConvertColorTypeToImageSource(colorType);
      return new SelectableMenuItem(colorType, colorType.ToString().Translate(), SelectColorCommand, icon, 11, 11)
      {
         InputGestureText = inputGestureText,
         IsChecked = colorType == ImageColor
      };
   }

   private static void SetMenuItemsIsChecked(ICollection<ICommonMenuItem> items, object itemData)
   {
      if (items is not null)
      {
         foreach (var item in items)
         {
            // Equals compares the boxed enum values, so only items holding the given color are
            // checked; items with null data are cleared.
            var isChecked = item.ItemData?.Equals(itemData) ?? false;
            item.IsChecked = isChecked;
         }
      }
   }
   #endregion

   public void Dispose()
   {
      // Finalization is suppressed on the first call only; later calls just keep the flag set.
      if (!_disposed)
      {
         GC.SuppressFinalize(this);
      }

      _disposed = true;
   }

   /// <summary>
   /// The finalizer routes through Dispose as well.
   /// </summary>
   ~GalleryImageAttributesViewModel() => Dispose();
}
