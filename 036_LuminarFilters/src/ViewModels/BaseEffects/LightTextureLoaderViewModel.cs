/*
 * Manages the texture choice for a light effect through a drop-down menu. Built-in and user-added
 * textures are listed; hovering an item previews it on the model, picking one commits it, and
 * closing the menu rolls back a preview that was not committed. Custom textures are copied into
 * the provider's custom directory, and deleting one removes both the menu item and the file. The
 * committed path lives in the shared OptionalDataModel, with its file name without extension
 * stored as optional info. That name drives the button title and the checked item, and model
 * events keep the view in step when the value changes elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using Common.Core.DataModels;
using Common.Core.Storages.Files;
using Common.Files.Helpers;
using Common.Infrastructure;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums.Dialogs;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.UI.DataModels;
using Common.Infrastructure.MenuItems;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models.Effects;
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;

namespace Luminar.Filters.ViewModels.BaseEffects;

public class LightTextureLoaderViewModel : BaseFilterItem, IResettableFilterItem
{
    /// <summary>
    /// Untranslated caption for the no-texture item, also used as the button title when no texture
    /// is set.
    /// </summary>
    private const string EmptyTextureName = "None";

    private readonly IDialogCreator _dialogCreator;
    private readonly OptionalDataModel<string> _model;
    private readonly IResourcesProvider _resourceProvider;
    private readonly IDispatcher _dispatcher;

    /// <summary>
    /// Mirrors _model.Value, except after a model reset, when it becomes null.
    /// </summary>
    private string _textureFile;
    private ObservableCollection<ICommonMenuItem> _textureMenuItems;
    /// <summary>
    /// Built-in items; index 0 is the None item, which SelectNoneTexture relies on.
    /// </summary>
    private List<ICommonMenuItem> _defaultTexturesItems;
    /// <summary>
    /// User textures, sorted by name when first loaded and appended to as files are added.
    /// </summary>
    private List<ICommonMenuItem> _customTexturesItems;
    private DelegateCommand<ICommonMenuItem> _loadCustomTextureCommand;
    private DelegateCommand<ICommonMenuItem> _deleteTextureCommand;
    private DelegateCommand _returnTexturePreviewCommand;
    private DelegateCommand _restoreCurrentTextureCommand;
    private ICommonMenuItem _selectedMenuItem;
    /// <summary>
    /// Path shown as a preview but not yet committed; ReturnPreview compares it with TextureFile to
    /// decide on a rollback.
    /// </summary>
    private string _previewTextureFile;
    private string _title;

    public string TextureFile
    {
        get => _textureFile;
        set => SetProperty(ref _textureFile, value);
    }

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    public ObservableCollection<ICommonMenuItem> TextureMenuItems
    {
        get => _textureMenuItems;
        set => SetProperty(ref _textureMenuItems, value);
    }

    public ICommonMenuItem SelectedMenuItem
    {
        get => _selectedMenuItem;
        set => SetProperty(ref _selectedMenuItem, value);
    }

    public DelegateCommand<ICommonMenuItem> DeleteProfileCommand =>
        _deleteTextureCommand ??= new DelegateCommand<ICommonMenuItem>(DeleteTextureCommandExecute);

    public DelegateCommand<ICommonMenuItem> LoadCustomTextureCommand =>
        _loadCustomTextureCommand ??= new DelegateCommand<ICommonMenuItem>(LoadCustomTextureCommandExecute);

    public DelegateCommand DropDownCloseCommand =>
        _returnTexturePreviewCommand ??= new DelegateCommand(ReturnPreviewExecute);

    /// <summary>
    /// Both this and DropDownCloseCommand roll back an uncommitted preview.
    /// </summary>
    public DelegateCommand RestoreCurrentTextureCommand =>
        _restoreCurrentTextureCommand ??= new DelegateCommand(ReturnPreviewExecute);

    /// <summary>
    /// Raised whenever the file dialog is confirmed, whether or not any copy succeeded.
    /// </summary>
    public event EventHandler ItemsAdded;

    public LightTextureLoaderViewModel(OptionalDataModel<string> model,
        IPathsProvider pathsProvider,
        IDispatcher dispatcher,
        IDialogCreator dialogCreator)
    {
        _model = model.OrThrowIfNull();
        _dispatcher = dispatcher;
        _dialogCreator = dialogCreator;
        _resourceProvider = new LightResourcesProvider(pathsProvider);

        // Starts from the model's current value.
        TextureFile = _model.Value;

        // Order matters: both item lists must exist before InitMenu reads them, and UpdateControls
        // needs the built menu and the None item. Model events are subscribed last, once the
        // initial state is in place.
        InitDefaultItems();
        InitCustomItems();
        InitMenu();
        UpdateControls();

        _model.ValueChanged += NotifyValueChanged;
        _model.ValueRecreated += NotifyValueReset;
    }

    private string GetButtonName()
    {
        // Example: optional info "Sunset" titles the button Sunset; empty info falls back to the
        // translated None caption.
        return GetOptionalDataInfoOrNullIfEmpty() ?? EmptyTextureName.Translate();
    }

    public void Reset()
    {
        // After the model resets, the title and checked item are recomputed from its optional
        // info.
        _model.Reset();
        UpdateControls();
    }

    private void LoadFile(ICommonMenuItem item)
    {
        // ItemData holds the texture path; for the None item it is empty, which LoadTexture treats
        // as clearing the texture.
        var fileName = (string)item.ItemData;

        LoadTexture(fileName);
    }

    private void UpdateControls()
    {
        UpdateButtonTitle();
        UpdateCheckedItem();
    }

    private void UpdateButtonTitle()
    {
        Title = GetButtonName();
    }

    private void UpdateCheckedItem()
    {
        // Matching compares each item's file name without extension with the stored info. With
        // info "Sunset", an item whose path ends in Sunset.png is checked. Every matching item is
        // checked, SelectedMenuItem takes the first, and if none matches it becomes null.
        string optionalDataInfo = GetOptionalDataInfoOrNullIfEmpty();

        if (!string.IsNullOrEmpty(optionalDataInfo))
        {
            foreach (var menutItem in TextureMenuItems.OrEmptyIfNull())
            {
                var menuItemName = GetTextureName((string)menutItem.ItemData);
                menutItem.IsChecked = menuItemName == optionalDataInfo;
            }

            SelectedMenuItem = TextureMenuItems.FirstOrDefault(x => x.IsChecked);
        }
        else
        {
            // No texture: clear every check mark and select the None item.
            foreach (var menutItem in TextureMenuItems.OrEmptyIfNull())
            {
                menutItem.IsChecked = false;
            }

            SelectNoneTexture();
        }
    }

    private void InitMenu()
    {
        TextureMenuItems = GetMenuItems();
    }

    private static string GetTextureName(string pathToTextureFile)
    {
        // Null or empty paths give an empty name, so the None item never matches a non-empty
        // stored name.
        if (string.IsNullOrEmpty(pathToTextureFile))
        {
            return string.Empty;
        }

        return System.IO.Path.GetFileNameWithoutExtension(pathToTextureFile);
    }

    private ObservableCollection<ICommonMenuItem> GetMenuItems()
    {
        // Menu order is the Add Custom item, then custom textures between two separators when any
        // exist, then the None item and the built-in textures. The Add Custom item carries the
        // file filter as its ItemData, and the open dialog receives it.
        ObservableCollection<ICommonMenuItem> items = new ObservableCollection<ICommonMenuItem>()
        {
            new SelectableMenuItem(
                CreateFilesFilter(),
                "Add Custom...".Translate(),
                LoadCustomTextureCommand,
                RestoreCurrentTextureCommand)
        };

        if (_customTexturesItems.Any())
        {
            items.AddRange(GetCustomMenuItem());
        }

        items.AddRange(_defaultTexturesItems);

        return items;
    }

    private void InitDefaultItems()
    {
        _defaultTexturesItems = new List<ICommonMenuItem>();

        _defaultTexturesItems.Add(
            new SelectableMenuItem(
                string.Empty,
                EmptyTextureName.Translate(),
                LoadFile,
                PreviewTexture));

        foreach (ResourceInfo resourceInfo in _resourceProvider.GetResources())
        {
            string textureName = GetTextureName(resourceInfo.FilePath);

            _defaultTexturesItems.Add(
                new SelectableMenuItem(
                    resourceInfo.FilePath,
                    textureName,
                    LoadFile,
                    PreviewTexture));
        }
    }

    private IEnumerable<ICommonMenuItem> GetCustomMenuItem()
    {
        List<ICommonMenuItem> items = new List<ICommonMenuItem>
        {
            new MenuSeparator()
        };
        items.AddRange(_customTexturesItems);
        items.Add(new MenuSeparator());

        return items;
    }

    private void InitCustomItems()
    {
        _customTexturesItems = new List<ICommonMenuItem>();

        foreach (ResourceInfo resourceInfo in _resourceProvider.GetCustomResources())
        {
            string textureName = GetTextureName(resourceInfo.FilePath);

            // Custom items also carry the delete command, unlike built-in ones.
            var item = new DeletableMenuItem(
                resourceInfo.FilePath,
                textureName,
                LoadFile,
                PreviewTexture)
            {
                DeleteCommand = DeleteProfileCommand
            };

            _customTexturesItems.Add(item);
        }

        // Sorted once here; items added later are appended at the end.
        _customTexturesItems = _customTexturesItems.OrderBy(x => x.Name).ToList();
    }

    private void NotifyValueReset()
    {
        // Clears only the path; UpdateControls is not called here.
        TextureFile = null;
    }

    private void NotifyValueChanged()
    {
        // The field is written directly and the notification raised by hand, so subscribers are
        // told even when the path is unchanged; controls are then refreshed from the model's
        // optional info.
        _textureFile = _model.Value;
        RaisePropertyChanged(nameof(TextureFile));
        UpdateControls();
    }

    private void LoadTexture(string imagePath)
    {
        // Example: a path ending in Sunset.jpg stores Sunset as optional info; an empty path
        // stores empty info and clears the texture.
        if (string.IsNullOrEmpty(imagePath))
        {
            _model.SetOptionalDataInfo(string.Empty);
        }
        else
        {
            _model.SetOptionalDataInfo(GetTextureName(imagePath));
        }

        _model.UpdateValue(imagePath);
        TextureFile = imagePath;
        UpdateControls();
    }

    private string GetOptionalDataInfoOrNullIfEmpty()
    {
        return _model.OptionalDataInfo.OrNullIfEmpty();
    }

    private void ReturnPreviewExecute()
    {
        // ContextIdle lets work queued at higher priority, which can include committing a clicked
        // item, run first; a committed preview then equals TextureFile and is not rolled back.
        _dispatcher.BeginInvoke(ReturnPreview, DispatcherPriority.ContextIdle);
    }

    private void ReturnPreview()
    {
        // Only a preview that differs from the committed path is rolled back: the committed value
        // is pushed back as the preview and re-applied. If the preview equals TextureFile, nothing
        // happens and the field keeps its value.
        if (_previewTextureFile != null && _previewTextureFile != TextureFile)
        {
            _model.PreviewUpdateValue(_model.Value);
            _model.UpdateValue(_model.Value, false, false);
            _previewTextureFile = null;
        }
    }

    private void PreviewTexture(ICommonMenuItem menuItem)
    {
        string imagePath = (string)menuItem.ItemData;
        PreviewTexture(imagePath);
    }

    private void PreviewTexture(string imagePath)
    {
        // Remembered so ReturnPreview knows whether a rollback is due.
        _previewTextureFile = imagePath;
        _model.PreviewUpdateValue(imagePath);
    }

    private void LoadCustomTextureCommandExecute(ICommonMenuItem menuItem)
    {
        // For the Add Custom item, ItemData is the file filter rather than a path.
        string imagePath = (string)menuItem.ItemData;

        var openDialog = _dialogCreator.CreateMultiOpenFileDialog(imagePath);
        // Sent before the dialog opens, so it is recorded even when the user cancels.
        _model.SendAnalyticsEvent(AnalyticsEventsEnum.LayerTryAdd);

        if (openDialog.ShowDialog() == true)
        {
            string newFile = string.Empty;

            // Every selected file is copied, but newFile keeps only the last result, so only that
            // texture is loaded.
            foreach (string pathToFile in openDialog.FileNames)
            {
                newFile = AddCustomTexture(pathToFile);
            }

            // The menu is rebuilt so that new custom items and their separators appear.
            InitMenu();

            if (!string.IsNullOrEmpty(newFile))
            {
                LoadTexture(newFile);
                _model.SendAnalyticsEvent(AnalyticsEventsEnum.LayerAdded);
            }

            ItemsAdded?.Invoke(this, EventArgs.Empty);
        }
    }

    private string AddCustomTexture(string path)
    {
        // The copy's returned path becomes the item's ItemData and its duplicate key.
        string destinationDirectory = _resourceProvider.GetCustomResourcesDirectoryPath();
        string newFile = FileSystemHelper.CopyFile(path, destinationDirectory);
        AddItemToCustomTexture(newFile);

        return newFile;
    }

    private void AddItemToCustomTexture(string newFile)
    {
        // Empty results and paths already listed are skipped, so adding the same file again does
        // not duplicate the item.
        if (!newFile.IsNullOrEmpty() && _customTexturesItems.All(x => (string)x.ItemData != newFile))
        {
            string textureName = GetTextureName(newFile);
            var item = new DeletableMenuItem(
                newFile,
                textureName,
                LoadFile,
                PreviewTexture)
            {
                DeleteCommand = DeleteProfileCommand
            };
            _customTexturesItems.Add(item);
        }
    }

    private void DeleteTextureCommandExecute(ICommonMenuItem item)
    {
        if (_customTexturesItems.Contains(item))
        {
            _customTexturesItems.Remove(item);
        }

        // File.Exists returns false for a null path, so no delete is tried then.
        string filePath = item.ItemData as string;

        if (System.IO.File.Exists(filePath))
        {
            FileSystemHelper.DeleteFile(filePath);
        }

        DeleteTexture(item);
        UpdateControls();
    }

    private void SelectNoneTexture()
    {
        SelectedMenuItem = _defaultTexturesItems[0];
    }

    private void DeleteTexture(ICommonMenuItem item)
    {
        // If the deleted texture was the active one, the effect falls back to no texture before
        // the item leaves the menu.
        if (item.IsChecked)
        {
            SelectNoneTexture();
            LoadTexture(string.Empty);
        }

        TextureMenuItems.Remove(item);
    }

    private IEnumerable<string> GetSupportedTextureExtensions()
    {
        return _resourceProvider.GetSupportedTextureExtensions();
    }

    private string CreateFilesFilter()
    {
        // Example: extensions .jpg and .png give the filter Files|*.jpg;*.png.
        IEnumerable<string> enumerable = GetSupportedTextureExtensions().Select(x => "*" + x);
        return "Files|" + string.Join(";", enumerable);
    }
}
