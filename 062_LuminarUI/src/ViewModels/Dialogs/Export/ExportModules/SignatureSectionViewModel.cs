/*
 * Holds the settings of an export watermark that is either text or an image, and turns them into
 * and out of SignatureSettings through RestoreFrom, GetSettings and ApplyTo. Image tiles come from
 * a signatures service. They are loaded off the UI thread into the master list _allImages, grouped
 * by category into the ImageCollections menu, and copied into the filtered Images list by
 * ApplyCategoryFilter, with the add-image tile always first. _selectedCategory is the filter state
 * shared by these steps, and _appliedImagePath is the image path that gets saved. The constructor
 * calls RestoreFrom, which starts image loading in the background, so image selection settles only
 * after that load ends. Most user changes also send analytics events, and only while
 * IsAnalyticsEnabled is true.
 */
using Common.Files.Export;
using Common.Infrastructure;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.UI.DataModels;
using Common.UI.DataModels.Abstract;
using Common.Infrastructure.MenuItems;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;
using Luminar.UI.Interfaces;
using Common.Core.DataModels;
using Common.Files.Helpers;
using Common.UI.Dialogs;
using Common.UI.Helpers;
using Common.Core.Storages.Files;
using System.Windows.Input;
using Common.Enums.Analytics;
using Common.Web.Helpers;
using Common.Infrastructure.Abstract;
using Common.Core.Services.Interfaces;
using Common.UI.Extensions;

namespace Luminar.UI.ViewModels.Dialogs.Export.ExportModules
{
   public class SignatureSectionViewModel : ObservableItem
   {
      /// <summary>
      /// Only the width is set when decoding a preview, so WPF scales the height to keep the aspect
      /// ratio and each thumbnail stays small in memory.
      /// </summary>
      private const int PreviewDecodeWidth = 128;

      /// <summary>
      /// Tile that opens the file dialog. It is re-added as the first entry of Images on every
      /// filter pass, and the SelectedImage setter refuses to select it.
      /// </summary>
      private readonly SignatureAddImageViewModel _addImageTile = new();
      /// <summary>
      /// Every loaded image, whatever the category. Images is only a filtered copy of this list and
      /// is rebuilt from it by ApplyCategoryFilter.
      /// </summary>
      private readonly List<SignatureImageViewModel> _allImages = new();
      /// <summary>
      /// The blend-mode menu, separators included. It is kept so FindBlendModeItem can map a saved
      /// blend mode back to its menu item.
      /// </summary>
      private readonly List<ICommonMenuItem> _blendModeItems;
      private readonly IDialogCreator? _dialogCreator;
      private readonly ISignatureImagesService? _signatureImagesService;

      private bool _isEnabled;
      private SignatureTypes _selectedType;
      private SignatureAlignments _selectedAlignment;
      private ICommonMenuItem? _selectedBlendModeItem;
      /// <summary>
      /// Blend mode of the menu item the pointer is over. Null means no preview is active, and
      /// GetPreviewSettings then uses the committed mode.
      /// </summary>
      private SignatureBlendModes? _previewBlendMode;
      private double _shadow;
      private double _opacity;
      private double _size;
      private double _insetHorizontal;
      private double _insetVertical;
      private string? _text;
      private string? _selectedFontFamilyName;
      private SignatureColors _selectedTextColor;
      private SignatureTileViewModel? _selectedImage;
      private ICommonMenuItem? _selectedImageCollection;
      private ICommonMenuItem? _allImagesMenuItem;
      private ICommonMenuItem? _showCustomImagesMenuItem;
      private string? _selectedCategory;
      /// <summary>
      /// Kept apart from _selectedImage because a restored path must survive while images are still
      /// loading. GetSettings saves this value, not the tile.
      /// </summary>
      private string? _appliedImagePath;
      /// <summary>
      /// Set while RestoreSelectedImageCollectionCore raises notifications with a null value, so
      /// the setter does not schedule another restore in response.
      /// </summary>
      private bool _isRestoringImageCollection;

      /// <summary>
      /// Names of the properties whose changes alter what the watermark draws. Layout values such
      /// as opacity, size or alignment are not in the set.
      /// </summary>
      private static readonly HashSet<string> WatermarkContentProperties = new(StringComparer.Ordinal)
      {
         nameof(IsEnabled),
         nameof(SelectedType),
         nameof(SelectedImage),
         nameof(Text),
         nameof(SelectedFontFamilyName),
         nameof(SelectedTextColor)
      };

      public ObservableCollection<string> FontFamilyNames { get; }
      public ObservableCollection<KeyValuePair<SignatureColors, string>> TextColors { get; }
      public ObservableCollection<ICommonMenuItem> BlendModes { get; }
      public ObservableCollection<SignatureTileViewModel> Images { get; }
      public ObservableCollection<ICommonMenuItem> ImageCollections { get; }
      /// <summary>
      /// Every analytics call in this class checks this flag. It is false while the constructor
      /// runs RestoreFrom, so the initial restore sends no events.
      /// </summary>
      public bool IsAnalyticsEnabled { get; set; }

      public bool IsEnabled
      {
         get => _isEnabled;
         set
         {
            // SetProperty returns true only on a real change, so the enable event is sent on an
            // off-to-on switch and not when the value is set to true again.
            if (SetProperty(ref _isEnabled, value) && value)
            {
               SendWatermarkEnableAnalytics();
            }
         }
      }

      public SignatureTypes SelectedType
      {
         get => _selectedType;
         set
         {
            // Switching to the image type may need a default tile. SelectDefaultImageIfNeeded
            // returns at once for the text type.
            if (SetProperty(ref _selectedType, value))
            {
               RaisePropertyChanged(nameof(IsTextSignature));
               SelectDefaultImageIfNeeded();
               // Re-sends the enable event with the new type, but only while the watermark is on.
               if (IsEnabled)
               {
                  SendWatermarkEnableAnalytics();
               }
            }
         }
      }

      public bool IsTextSignature => SelectedType == SignatureTypes.Text;

      public SignatureAlignments SelectedAlignment
      {
         get => _selectedAlignment;
         set
         {
            if (SetProperty(ref _selectedAlignment, value))
            {
               // Both inset flags depend on the alignment, so bound sliders must re-read them.
               RaisePropertyChanged(nameof(IsInsetHorizontalEnabled));
               RaisePropertyChanged(nameof(IsInsetVerticalEnabled));
               if (IsAnalyticsEnabled)
               {
                  ExportModeAnalytics.SendWatermarkPosition(value);
               }
            }
         }
      }

      /// <summary>
      /// The horizontal inset is off for Center, Top and Bottom, and the vertical inset is off for
      /// Center, Left and Right. Center disables both; any other value enables both.
      /// </summary>
      public bool IsInsetHorizontalEnabled
         => SelectedAlignment is not (SignatureAlignments.Center or SignatureAlignments.Bottom or SignatureAlignments.Top);
      public bool IsInsetVerticalEnabled
         => SelectedAlignment is not (SignatureAlignments.Center or SignatureAlignments.Left or SignatureAlignments.Right);

      public ICommonMenuItem? SelectedBlendModeItem
      {
         get => _selectedBlendModeItem;
         set
         {
            // Null or any item whose data is not a blend mode is refused. Raising the notification
            // makes the bound menu fall back to the stored item.
            if (value?.ItemData is not SignatureBlendModes)
            {
               RaisePropertyChanged(nameof(SelectedBlendModeItem));
               return;
            }

            if (SetProperty(ref _selectedBlendModeItem, value)
               && IsAnalyticsEnabled)
            {
               // The cast cannot fail because the guard above returned for any other data.
               ExportModeAnalytics.SendWatermarkAdjust((SignatureBlendModes)value.ItemData!);
            }
         }
      }

      public SignatureBlendModes? PreviewBlendMode
      {
         get => _previewBlendMode;
         private set => SetProperty(ref _previewBlendMode, value);
      }

      /// <summary>
      /// Created lazily. The constructor hands this same instance to every blend-mode menu item, so
      /// pointing at an item puts its mode into PreviewBlendMode.
      /// </summary>
      public DelegateCommand<ICommonMenuItem?> PreviewBlendModeCommand
         => _previewBlendModeCommand ??= new DelegateCommand<ICommonMenuItem?>(PreviewBlendModeCommandExecute);
      private DelegateCommand<ICommonMenuItem?>? _previewBlendModeCommand;

      public DelegateCommand BlendModeMouseLeaveCommand
         => _blendModeMouseLeaveCommand ??= new DelegateCommand(BlendModeMouseLeaveCommandExecute);
      private DelegateCommand? _blendModeMouseLeaveCommand;

      /// <summary>
      /// Sends one analytics event when a slider is released, rather than one per value change
      /// while dragging.
      /// </summary>
      public DelegateCommand<object?> SliderValueCommittedCommand
         => _sliderValueCommittedCommand ??= new DelegateCommand<object?>(SliderValueCommittedCommandExecute);
      private DelegateCommand<object?>? _sliderValueCommittedCommand;

      public double Shadow
      {
         get => _shadow;
         // Clamp keeps each slider value within 0..100 (150 becomes 100, -5 becomes 0) before
         // SetProperty compares it with the stored value.
         set => SetProperty(ref _shadow, Clamp(value));
      }

      public double Opacity
      {
         get => _opacity;
         set => SetProperty(ref _opacity, Clamp(value));
      }

      public double Size
      {
         get => _size;
         set => SetProperty(ref _size, Clamp(value));
      }

      public double InsetHorizontal
      {
         get => _insetHorizontal;
         set => SetProperty(ref _insetHorizontal, Clamp(value));
      }

      public double InsetVertical
      {
         get => _insetVertical;
         set => SetProperty(ref _insetVertical, Clamp(value));
      }

      public string? Text
      {
         get => _text;
         set => SetProperty(ref _text, value);
      }

      public string? SelectedFontFamilyName
      {
         get => _selectedFontFamilyName;
         set
         {
            if (SetProperty(ref _selectedFontFamilyName, value) && IsAnalyticsEnabled)
            {
               ExportModeAnalytics.SendWatermarkAdjust(value);
            }
         }
      }

      public SignatureColors SelectedTextColor
      {
         get => _selectedTextColor;
         set
         {
            if (SetProperty(ref _selectedTextColor, value) && IsAnalyticsEnabled)
            {
               ExportModeAnalytics.SendWatermarkAdjust(value);
            }
         }
      }

      public SignatureTileViewModel? SelectedImage
      {
         // Only "Add Image.." item cannot be selected, so do not update the value if this item is passed.
         get => _selectedImage;
         set
         {
            // Re-raising the notification makes the bound list move its selection back to the
            // current tile.
            if (value is SignatureAddImageViewModel)
            {
               RaisePropertyChanged(nameof(SelectedImage));
               return;
            }

            // Null is ignored, so a list deselecting while ApplyCategoryFilter clears Images does
            // not drop the choice. ClearSelectedImage is the only way to clear it.
            if (value is null)
            {
               return;
            }

            // The callback runs only when the tile really changes and copies its path into
            // _appliedImagePath.
            SetProperty(ref _selectedImage, value, OnSelectedImageChanged);
         }
      }

      public string? ChangeImageText => "Change Image".Translate();

      public ICommonMenuItem? SelectedImageCollection
      {
         // Only specific categories can be selected, so do not update the value if don't
         // see any, and re-assign existing value to the same field to refresh UI.
         get => _selectedImageCollection;
         set
         {
            // A separator, the "Show Custom Signatures..." item or null is not stored. The
            // previous selection is pushed back to the UI unless a restore is already running.
            if (value is not SelectableMenuItem selectableItem)
            {
               if (!_isRestoringImageCollection)
               {
                  RestoreSelectedImageCollection();
               }

               return;
            }

            // Only the menu selection is stored here. Filtering is done by the item's own callback
            // (FilterImages or ShowAllImages) or by SelectCategory.
            SetProperty(ref _selectedImageCollection, value);
         }
      }

      public DelegateCommand AddImageCommand
         => _addImageCommand ??= new DelegateCommand(AddImageCommandExecute);
      private DelegateCommand? _addImageCommand;

      public DelegateCommand RefreshImagesCommand
         => _refreshImagesCommand ??= new DelegateCommand(RefreshImagesCommandExecute);
      private DelegateCommand? _refreshImagesCommand;

      /// <summary>
      /// Order matters: _blendModeItems and the collections must exist before RestoreFrom, because
      /// FindBlendModeItem, the font lookup and the image filter all read them.
      /// </summary>
      public SignatureSectionViewModel(SignatureSettings? initialSettings, IDialogCreator? dialogCreator, ISignatureImagesService? signatureImagesService)
      {
         _dialogCreator = dialogCreator;
         _signatureImagesService = signatureImagesService;
         FontFamilyNames = GetFontFamilyNames();
         TextColors = DataModelsToObservables.GetSignatureColors();
         _blendModeItems = GetBlendModeItems(PreviewBlendModeCommand);
         
         BlendModes = new(_blendModeItems);
         Images = new() { _addImageTile };
         ImageCollections = new();

         RestoreFrom(initialSettings);
      }

      /// <summary>
      /// A null or empty name is the INotifyPropertyChanged convention for "all properties
      /// changed", so it also counts as a content change.
      /// </summary>
      public static bool IsWatermarkContentChange(string? propertyName)
         => string.IsNullOrEmpty(propertyName) || WatermarkContentProperties.Contains(propertyName);

      /// <summary>
      /// Null settings restore the defaults of a new SignatureSettings. The text falls back to
      /// "Luminar" and the font to an installed family. Images reload asynchronously, so the
      /// selected tile is not final when this returns.
      /// </summary>
      public void RestoreFrom(SignatureSettings? settings)
      {
         var signature = settings ?? new SignatureSettings();

         IsEnabled = signature.IsEnabled;
         SelectedType = signature.SignatureType;
         SelectedAlignment = signature.Alignment;
         SelectedBlendModeItem = FindBlendModeItem(signature.BlendMode);
         // Drops any hover preview left over from before the restore.
         PreviewBlendMode = null;
         Shadow = signature.Shadow;
         Opacity = signature.Opacity;
         Size = signature.Size;
         InsetHorizontal = signature.InsetHorizontal;
         InsetVertical = signature.InsetVertical;
         Text = signature.Text ?? "Luminar";
         SelectedFontFamilyName = GetKnownFontFamilyName(signature.FontFamilyName);
         SelectedTextColor = signature.TextColor;

         // Runs last. It clears the current tile and filter, then starts loading images for the
         // restored path.
         RestoreImages(signature);
      }

      public void ApplyTo(ExportParameters? parameters)
      {
         if (parameters is null)
         {
            return;
         }

         parameters.Signature = GetSettings();
      }

      /// <summary>
      /// When the selected item holds no blend mode, the enum default is saved. ImagePath is the
      /// applied path, or an empty string when none is set.
      /// </summary>
      public SignatureSettings GetSettings()
         => new()
         {
            IsEnabled = IsEnabled,
            SignatureType = SelectedType,
            Alignment = SelectedAlignment,
            BlendMode = SelectedBlendModeItem?.ItemData is SignatureBlendModes blendMode ? blendMode : default,
            Shadow = Shadow,
            Opacity = Opacity,
            Size = Size,
            InsetHorizontal = InsetHorizontal,
            InsetVertical = InsetVertical,
            Text = Text,
            FontFamilyName = SelectedFontFamilyName,
            TextColor = SelectedTextColor,
            ImagePath = _appliedImagePath ?? string.Empty
         };

      /// <summary>
      /// Only the returned copy gets the hovered blend mode, so the committed SelectedBlendModeItem
      /// is untouched.
      /// </summary>
      public SignatureSettings GetPreviewSettings()
      {
         var settings = GetSettings();
         if (PreviewBlendMode is SignatureBlendModes previewBlendMode)
         {
            settings.BlendMode = previewBlendMode;
         }
         
         return settings;
      }

      private void PreviewBlendModeCommandExecute(ICommonMenuItem? item)
      {
         if (item?.ItemData is SignatureBlendModes blendMode)
         {
            PreviewBlendMode = blendMode;
         }
      }

      /// <summary>
      /// The default of a nullable enum is null, which ends the preview.
      /// </summary>
      private void BlendModeMouseLeaveCommandExecute() => PreviewBlendMode = default;

      private void SliderValueCommittedCommandExecute(object? parameter)
      {
         if (!IsAnalyticsEnabled
            || parameter is not ExportWatermarkControlEnum control)
         {
            return;
         }

         // Any control without a slider value here maps to null, and no event is sent for it.
         double? value = control switch
         {
            ExportWatermarkControlEnum.Opacity => Opacity,
            ExportWatermarkControlEnum.Size => Size,
            ExportWatermarkControlEnum.Shadow => Shadow,
            ExportWatermarkControlEnum.InsetH => InsetHorizontal,
            ExportWatermarkControlEnum.InsetV => InsetVertical,
            _ => null,
         };

         if (value is not null)
         {
            ExportModeAnalytics.SendWatermarkAdjust(control, value.Value);
         }
      }

      private void SendWatermarkEnableAnalytics()
      {
         if (IsAnalyticsEnabled)
         {
            ExportModeAnalytics.SendWatermarkEnable(SelectedType);
         }
      }

      private void AddImageCommandExecute()
      {
         // The dialog filter is built from the service's supported extensions.
         var imageFilter = ImageFileTypes.GetExtensionsFilter(_signatureImagesService?.GetSupportedExtensions());
         var dialog = _dialogCreator?.CreateLoadDialog(imageFilter);
         
         // A cancelled dialog or an empty file name leaves everything unchanged.
         if (dialog?.ShowDialog() != true
            || string.IsNullOrEmpty(dialog.FileName))
         {
            return;
         }

         // AddImage returns null when the service is missing or the returned file is invalid or
         // absent. A path that is already loaded yields the existing tile instead of a duplicate.
         var customSignature = _signatureImagesService?.SaveCustomSignature(dialog.FileName);
         var addedImage = AddImage(customSignature);
         if (addedImage is null)
         {
            return;
         }

         if (IsAnalyticsEnabled)
         {
            ExportModeAnalytics.SendWatermarkImport();
         }

         // The new image may bring a new category, so the menu is rebuilt before the filter is
         // checked.
         UpdateImageCollections();
         // When the current filter hides the new tile, the filter switches to its category so the
         // selection below is visible.
         if (!IsVisibleInCurrentCategory(addedImage))
         {
            SelectCategory(addedImage.Category);
         }

         SelectedImage = addedImage;

         // The preview loads after the tile is selected. Errors are logged, not awaited.
         LoadPreviewsAsync(new[] { addedImage }).DontAwaitLogError();
      }

      private void RefreshImagesCommandExecute()
      {
         RefreshImagesAsync().DontAwaitLogError();
      }

      /// <summary>
      /// Reconciles only tiles under the custom folder with the service's current custom list,
      /// using case-insensitive paths. Example: loaded {a.png, b.png} and incoming {b.png, c.png}
      /// remove a.png and add c.png. Default images are never touched here.
      /// </summary>
      private async Task RefreshImagesAsync()
      {
         if (_signatureImagesService is null)
         {
            return;
         }

         // Refresh only the Custom folder.
         var customSignatures = await Task.Run(() => _signatureImagesService.GetCustomSignatures());
         var customFolderPath = _signatureImagesService.GetCustomSignaturesFolderPath();

         var currentList = _allImages.Where(image => IsInCustomFolder(image, customFolderPath)).ToList();

         var incomingPaths = new HashSet<string>(customSignatures.Select(signature => signature.FilePath), StringComparer.OrdinalIgnoreCase);
         var knownPaths = new HashSet<string>(currentList.Select(image => image.Path), StringComparer.OrdinalIgnoreCase);
         var removedImages = currentList.Where(image => !incomingPaths.Contains(image.Path)).ToList();
         var newSignatures = customSignatures.Where(signature => !knownPaths.Contains(signature.FilePath)).ToList();
         // When nothing was added or removed, the menu and filter are left as they are.
         if (removedImages.Count == 0 && newSignatures.Count == 0)
         {
            return;
         }

         foreach (var removedImage in removedImages)
         {
            _allImages.Remove(removedImage);
         }

         // A removed selection is cleared, and SelectDefaultImageIfNeeded below picks a
         // replacement when the image type is active.
         if (SelectedImage is SignatureImageViewModel selectedImage && removedImages.Contains(selectedImage))
         {
            ClearSelectedImage();
         }

         var addedImages = new List<SignatureImageViewModel>();
         foreach (var signature in newSignatures)
         {
            if (AddImage(signature) is { } addedImage)
            {
               addedImages.Add(addedImage);
            }
         }

         UpdateImageCollections();
         SelectDefaultImageIfNeeded();

         LoadPreviewsAsync(addedImages).DontAwaitLogError();
      }

      /// <summary>
      /// Null or empty paths are never inside the folder.
      /// </summary>
      private static bool IsInCustomFolder(SignatureImageViewModel image, string? customFolderPath)
      {
         if (string.IsNullOrEmpty(image?.Path) || string.IsNullOrEmpty(customFolderPath))
         {
            return false;
         }

         // Appending a separator stops a sibling folder from matching: "C:\Custom" becomes
         // "C:\Custom\", so "C:\Custom2\x.png" is excluded.
         var folderPath = customFolderPath!.TrimEnd(Path.DirectorySeparatorChar)
            + Path.DirectorySeparatorChar;
         
         return image.Path.StartsWith(folderPath, StringComparison.OrdinalIgnoreCase);
      }

      private void OnSelectedImageChanged()
      {
         // The add-image tile has no path, so only real image tiles set the applied path.
         _appliedImagePath = (_selectedImage as SignatureImageViewModel)?.Path;
      }

      /// <summary>
      /// Acts only for the image type with no tile chosen. It prefers the first tile visible under
      /// the current filter, and otherwise takes the first loaded image and switches the filter to
      /// its category.
      /// </summary>
      private void SelectDefaultImageIfNeeded()
      {
         if (SelectedType != SignatureTypes.Image || _selectedImage is not null)
         {
            return;
         }

         var defaultImage = Images.OfType<SignatureImageViewModel>().FirstOrDefault()
            ?? _allImages.FirstOrDefault();
         if (defaultImage is null)
         {
            return;
         }

         if (!IsVisibleInCurrentCategory(defaultImage))
         {
            SelectCategory(defaultImage.Category);
         }

         SelectedImage = defaultImage;
      }

      private void ClearSelectedImage()
      {
         // The field is set directly because the SelectedImage setter ignores null.
         _selectedImage = null;
         _appliedImagePath = null;
         RaisePropertyChanged(nameof(SelectedImage));
      }

      /// <summary>
      /// Resets the image state before reloading. An empty _selectedCategory means no filter.
      /// </summary>
      private void RestoreImages(SignatureSettings signature)
      {
         _allImages.Clear();
         _selectedImage = null;
         _selectedCategory = string.Empty;

         // The applied path is stored before loading, so GetSettings still returns it while images
         // load.
         var appliedImagePath = ResolveImagePath(signature.ImagePath);
         _appliedImagePath = appliedImagePath;
         UpdateImageCollections();

         // Until the load finishes, Images holds only the add-image tile.
         LoadImagesAsync(appliedImagePath).DontAwaitLogError();
      }

      /// <summary>
      /// Loads every signature, then picks the selection. A found saved image is selected, no saved
      /// path selects a default, and a saved path that cannot be found is cleared, which also
      /// empties _appliedImagePath.
      /// </summary>
      private async Task LoadImagesAsync(string? appliedImagePath)
      {
         var signatures = _signatureImagesService is null
            ? Array.Empty<ResourceInfo>()
            : await Task.Run(() => _signatureImagesService.GetSignatures());

         foreach (var signature in signatures)
         {
            AddImage(signature);
         }

         var appliedImage = FindAppliedImage(appliedImagePath);
         UpdateImageCollections();

         if (appliedImage is not null)
         {
            // The selected tile's preview loads before it is selected, so it shows first.
            // LoadPreviewsAsync below then skips it because its Preview is already set.
            appliedImage.Preview = await Task.Run(() => LoadPreview(appliedImage.Path));
            SelectedImage = appliedImage;
         }
         else if (string.IsNullOrEmpty(appliedImagePath))
         {
            SelectDefaultImageIfNeeded();
         }
         else
         {
            ClearSelectedImage();
         }

         // A copy of the list is passed because _allImages can change while previews load across
         // awaits.
         await LoadPreviewsAsync(_allImages.ToList());
      }

      /// <summary>
      /// With no service, a null folder is passed to the helper.
      /// </summary>
      private string? ResolveImagePath(string? imagePath)
         => SignatureImagePathHelper.ToAbsolute(imagePath, _signatureImagesService?.GetDefaultSignaturesFolderPath());

      /// <summary>
      /// Search order: exact path ignoring case, then a default image with the same file name, then
      /// the file itself added under "Custom" if it still exists. For example, a saved
      /// "D:\old\star.png" outside the custom folder matches a loaded default named "star.png".
      /// </summary>
      private SignatureImageViewModel? FindAppliedImage(string? appliedImagePath)
      {
         if (string.IsNullOrEmpty(appliedImagePath))
         {
            return null;
         }

         var existingImage = _allImages.FirstOrDefault(image => string
            .Equals(image.Path, appliedImagePath, StringComparison.OrdinalIgnoreCase));
         if (existingImage is not null)
         {
            return existingImage;
         }

         // Fall back to a default signature with the same file name.
         if (!SignatureImagePathHelper.IsInFolder(appliedImagePath, _signatureImagesService?.GetCustomSignaturesFolderPath()))
         {
            var fileName = Path.GetFileName(appliedImagePath);
            var defaultImage = _allImages.FirstOrDefault(image => !image.IsCustom
               && string.Equals(Path.GetFileName(image.Path), fileName, StringComparison.OrdinalIgnoreCase));
            if (defaultImage is not null)
            {
               return defaultImage;
            }
         }

         // The fallback gives a missing-category image the "Custom" category, so it joins that
         // group.
         return File.Exists(appliedImagePath)
            ? AddImage(new ResourceInfo(appliedImagePath, "Custom"))
            : null;
      }

      private SignatureImageViewModel? AddImage(ResourceInfo? signature)
      {
         // Entries that are null, invalid or missing on disk are skipped and give null.
         if (signature is null || !signature.IsValid || !File.Exists(signature.FilePath))
         {
            return null;
         }

         // Paths are compared ignoring case, so one file is never listed twice.
         var existingImage = _allImages.FirstOrDefault(image => string
            .Equals(image.Path, signature.FilePath, StringComparison.OrdinalIgnoreCase));
         if (existingImage is not null)
         {
            return existingImage;
         }

         // Signatures without a category are placed in "Custom" by GetCategory.
         var image = new SignatureImageViewModel(signature.Name, signature.FilePath, GetCategory(signature));
         _allImages.Add(image);
         return image;
      }
      
      private void UpdateImageCollections()
      {
         // Materialized once, because it is read twice: for the comparison and for the rebuild.
         var categories = GetCategories().ToList();
         if (IsImageCollectionsUpToDate(categories))
         {
            // Nothing to modify - just re-apply the current selection to refresh the filter.
            SelectCategory(_selectedCategory);
            return;
         }

         RebuildImageCollections(categories);
      }

      /// <summary>
      /// Compares, in order and by ordinal, the string data of the menu items with the computed
      /// categories. An empty menu always counts as stale, which forces the first build of the
      /// fixed items.
      /// </summary>
      private bool IsImageCollectionsUpToDate(IReadOnlyCollection<string> categories)
      {
         if (ImageCollections.Count == 0)
         {
            return false;
         }

         return ImageCollections
            .Select(item => item.ItemData)
            .OfType<string>()
            .SequenceEqual(categories, StringComparer.Ordinal);
      }

      private void RebuildImageCollections(IEnumerable<string> categories)
      {
         // The fixed items are created once and kept, so the references used by IndexOf and by the
         // fallback in SelectCategory stay stable.
         _allImagesMenuItem ??= new SelectableMenuItem("All Signatures".Translate(), ShowAllImages);
         _showCustomImagesMenuItem ??= new NotSelectableMenuItem("Show Custom Signatures...".Translate(), ShowCustomImages);

         if (ImageCollections.Count == 0)
         {
            ImageCollections.Add(_allImagesMenuItem);
            ImageCollections.Add(new MenuSeparator());
            ImageCollections.Add(_showCustomImagesMenuItem);
         }

         // remove old list of categories (if any)
         ImageCollections
            .Where(item => item is SelectableMenuItem selectableItem && selectableItem.ItemData is string)
            .ToList()
            .ForEach(item => ImageCollections.Remove(item));

         // Categories are inserted right after "All Signatures", in the order given by
         // GetCategories.
         var index = ImageCollections.IndexOf(_allImagesMenuItem) + 1;
         foreach (var category in categories)
         {
            // ItemData keeps the untranslated category, which is what filtering compares, while
            // the label is translated.
            ImageCollections.Insert(index++, new SelectableMenuItem(category, category.Translate(), FilterImages));
         }

         // Re-applies the stored category. If that category is gone, SelectCategory falls back to
         // "All Signatures".
         SelectCategory(_selectedCategory);
      }
      
      /// <summary>
      /// Empty categories are skipped, duplicates are merged ordinally, and
      /// ResourceCategoryComparer sets the order.
      /// </summary>
      private IEnumerable<string> GetCategories()
         => _allImages
            .Select(image => image.Category)
            .Where(category => !string.IsNullOrEmpty(category))
            .Distinct(StringComparer.Ordinal)
            .OrderBy(category => category, new ResourceCategoryComparer());

      private void RestoreSelectedImageCollection()
      {
         // Without a WPF application there is no dispatcher, so the reset runs at once.
         var dispatcher = System.Windows.Application.Current?.Dispatcher;
         if (dispatcher is null)
         {
            RestoreSelectedImageCollectionCore();
            return;
         }

         // Deferred to the dispatcher so the reset runs after the binding update that called the
         // setter has finished.
         _ = dispatcher.BeginInvoke(RestoreSelectedImageCollectionCore);
      }

      private void RestoreSelectedImageCollectionCore()
      {
         var selectedImageCollection = _selectedImageCollection;
         _isRestoringImageCollection = true;
         try
         {
            // Raising a change with null and then with the old item forces the bound menu to
            // re-read its selection. The guard flag stops the setter's null branch from scheduling
            // yet another restore.
            _selectedImageCollection = null;
            RaisePropertyChanged(nameof(SelectedImageCollection));
            _selectedImageCollection = selectedImageCollection;
            RaisePropertyChanged(nameof(SelectedImageCollection));
         }
         finally
         {
            _isRestoringImageCollection = false;
         }
      }

      private void SelectCategory(string? category)
      {
         // An unknown, null or empty category finds no item, so the menu shows "All Signatures"
         // and the filter is cleared. For example, a stored "Custom" whose images were all removed
         // falls back to showing everything.
         var selectedItem = ImageCollections.OfType<SelectableMenuItem>()
            .FirstOrDefault(item => item.ItemData is string itemCategory && string.Equals(itemCategory, category, StringComparison.Ordinal));
         SelectedImageCollection = selectedItem ?? _allImagesMenuItem;
         ApplyCategoryFilter(selectedItem is null ? string.Empty : category);
      }
      
      private void FilterImages(ICommonMenuItem? item)
      {
         if (item?.ItemData is string category)
         {
            ApplyCategoryFilter(category);
         }
      }

      private void ShowAllImages(ICommonMenuItem? item)
      {
         ApplyCategoryFilter(string.Empty);
      }

      private void ShowCustomImages()
      {
         _signatureImagesService?.ShowCustomSignatures();
      }

      private void ApplyCategoryFilter(string? category)
      {
         // Images is rebuilt in full rather than patched, so the add-image tile always stays
         // first.
         _selectedCategory = category;

         Images.Clear();
         Images.Add(_addImageTile);
         foreach (var image in _allImages.Where(IsVisibleInCurrentCategory))
         {
            Images.Add(image);
         }

         // Clearing Images may have made the list drop its selection, so the notification makes it
         // re-select the tile when it is still visible.
         if (_selectedImage is not null && Images.Contains(_selectedImage))
         {
            RaisePropertyChanged(nameof(SelectedImage));
         }
      }

      /// <summary>
      /// An empty filter shows every tile. A null image is visible only when there is no filter.
      /// </summary>
      private bool IsVisibleInCurrentCategory(SignatureImageViewModel? image)
         => string.IsNullOrEmpty(_selectedCategory)
         || string.Equals(image?.Category, _selectedCategory, StringComparison.Ordinal);

      /// <summary>
      /// Previews load one at a time on worker threads, and tiles that already have a preview are
      /// skipped.
      /// </summary>
      private async Task LoadPreviewsAsync(IReadOnlyCollection<SignatureImageViewModel?> images)
      {
         foreach (var image in images.OrEmptyIfNull())
         {
            if (image is not null && image.Preview is null)
            {
               // The path is copied into a local so the worker thread does not read the view
               // model.
               var imagePath = image.Path;
               image.Preview = await Task.Run(() => LoadPreview(imagePath));
            }
         }
      }

      private static string GetCategory(ResourceInfo signature)
         => string.IsNullOrEmpty(signature.Category) ? "Custom" : signature.Category;

      private static ImageSource? LoadPreview(string? imagePath)
      {
         if (string.IsNullOrEmpty(imagePath))
         {
            return null;
         }

         try
         {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            // OnLoad reads the whole file during EndInit, so the file is not held open after
            // decoding.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
            bitmap.DecodePixelWidth = PreviewDecodeWidth;
            bitmap.UriSource = new Uri(imagePath);
            bitmap.EndInit();
            // Freezing is required because the bitmap is built inside Task.Run and then set on a
            // tile used by the UI thread.
            bitmap.Freeze();
            return bitmap;
         }
         catch (Exception)
         {
            return null;
         }
      }

      /// <summary>
      /// An unknown blend mode falls back to the first item holding a blend mode, which is Normal
      /// in GetBlendModeItems. Separators are skipped by the type check.
      /// </summary>
      private ICommonMenuItem FindBlendModeItem(SignatureBlendModes blendMode)
      {
         var item = _blendModeItems.FirstOrDefault(item => item.ItemData is SignatureBlendModes itemBlendMode
            && itemBlendMode == blendMode);

         item ??= _blendModeItems.First(item => item.ItemData is SignatureBlendModes);

         return item;
      }

      /// <summary>
      /// Keeps the saved font if it is installed. Otherwise it uses Arial if installed, else the
      /// first name in sorted order, and null when no fonts are found.
      /// </summary>
      private string? GetKnownFontFamilyName(string? fontFamilyName)
      {
         if (!string.IsNullOrEmpty(fontFamilyName) && FontFamilyNames.Contains(fontFamilyName))
         {
            return fontFamilyName;
         }

         return FontFamilyNames.Contains("Arial")
            ? "Arial"
            : FontFamilyNames.FirstOrDefault();
      }

      /// <summary>
      /// Names are merged ignoring case and sorted by the current culture, so the list shown is
      /// stable.
      /// </summary>
      private static ObservableCollection<string> GetFontFamilyNames()
         => new(Fonts.SystemFontFamilies
            .Select(family => family.Source)
            .Where(name => !string.IsNullOrWhiteSpace(name))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderBy(name => name, StringComparer.CurrentCultureIgnoreCase));

      /// <summary>
      /// Separators split the modes into groups in the menu. Each mode item carries the shared
      /// preview command, so pointing at it sets PreviewBlendMode.
      /// </summary>
      private static List<ICommonMenuItem> GetBlendModeItems(ICommand previewCommand)
      {
         SelectableMenuItem createItem(SignatureBlendModes blendMode)
            => new(blendMode, DataModelsToObservables.GetSignatureBlendModeName(blendMode), previewCommand: previewCommand);

         return new List<ICommonMenuItem>()
         {
            createItem(SignatureBlendModes.Normal),
            new MenuSeparator(),
            createItem(SignatureBlendModes.ColorDodge),
            createItem(SignatureBlendModes.Luminosity),
            createItem(SignatureBlendModes.Saturation),
            new MenuSeparator(),
            createItem(SignatureBlendModes.Color),
            createItem(SignatureBlendModes.Hue),
            new MenuSeparator(),
            createItem(SignatureBlendModes.Multiply),
            createItem(SignatureBlendModes.Overlay),
            createItem(SignatureBlendModes.Screen),
            new MenuSeparator(),
            createItem(SignatureBlendModes.ColorBurn),
            createItem(SignatureBlendModes.LinearBurn),
            new MenuSeparator(),
            createItem(SignatureBlendModes.HardLight),
            createItem(SignatureBlendModes.SoftLight),
            createItem(SignatureBlendModes.Subtraction)
         };
      }

      /// <summary>
      /// Math.Min followed by Math.Max limits the value to the range 0 to 100.
      /// </summary>
      private static double Clamp(double value) => Math.Max(0, Math.Min(100, value));
   }
}
