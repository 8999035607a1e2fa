/*
 * Represents one preset stored as a file in a folder and applies it to the open image through
 * whichever composer the storage currently holds. Handlers on the storage's events track whether
 * the image was edited since a preset was applied, and GetIsChangedAsync reports that only for the
 * selected item. Favourite and user-preset marks go to CommonSettings keyed by Uuid, while orders,
 * name and the rendered preview live only in this object. Dispose must be called to unhook the
 * events and release the preview.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.Core.Images.Bitmap;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Images;
using Common.PresetsList.Models.Interfaces;
using Common.Settings;

namespace Common.PresetsList.Models
{
    /// <summary>
    /// One preset file in a template's folder. It is applied to the open image through the current
    /// image composer; its favourite and user marks are kept in the common settings, its orders
    /// and its rendered preview in memory. A temporary preset can be no favourite.
    /// </summary>
    public class NewPresetItemModel : INewPresetItemModel
    {
        /// <summary>
        /// Longest side, in pixels, requested from the preview generator.
        /// </summary>
        private const int MaxPresetPreviewSide = 300;

        private readonly IDirectoryInfo _directory;
        private readonly string _presetPattern;
        private readonly IImageComposerStorage _composerStorage;
        private readonly bool _isTemporary;
        private IPreviewImage _preview;
        /// <summary>
        /// Becomes true after an edit of the current image; any applied preset or a successful
        /// ApplyTemplate resets it.
        /// </summary>
        private bool _isChanged;

        public NewPresetItemModel(string name, string uuid, IDirectoryInfo directory, string presetPattern,
            IImageComposerStorage composerStorage, bool isTemporary)
        {
            Name = name;
            // A null uuid, as the factory passes for temporary presets, gets a fresh GUID, so
            // settings lookups always have a key.
            Uuid = uuid ?? Guid.NewGuid().ToString();
            _directory = directory;
            _presetPattern = presetPattern;
            _composerStorage = composerStorage;
            _isTemporary = isTemporary;
            // Temporary presets skip the settings lookup and always start as not favourite.
            IsFavorite = !isTemporary && CommonSettings.Instance.GetFavoritePresets().Contains(Uuid);

            // The storage may be null; then ApplyTemplate always returns false and _isChanged
            // never changes.
            if (_composerStorage != null)
            {
                _composerStorage.PresetApplied += OnPresetApplied;
                _composerStorage.CurrentEditChanged += OnCurrentEditChanged;
            }
        }

        public string Uuid { get; }

        public string Name { get; private set; }

        /// <summary>
        /// The first preset file found in the folder; a temporary preset's file appears once it
        /// is made.
        /// </summary>
        public string Path
        {
            get
            {
                // Refresh makes Exists current on every read; the search covers all subfolders and
                // yields null when no file matches.
                _directory.Refresh();
                return _directory.Exists
                    ? _directory.EnumerateFiles(_presetPattern, SearchOption.AllDirectories).FirstOrDefault()?.FullName
                    : null;
            }
        }

        public string DirectoryName => _directory.FullName;

        public bool IsSelected { get; set; }

        public bool IsFavorite { get; private set; }

        public bool IsPreviewReady { get; set; }

        public DateTime AddToFavoritesDate { get; private set; }

        public double FavoritesOrder { get; private set; }

        public double PresetOrder { get; private set; }

        public bool ApplyTemplate(float amount)
        {
            var composer = _composerStorage?.CurrentImageComposer;
            var path = Path;
            if (composer == null || path == null)
            {
                return false;
            }

            composer.ApplyWhitePreset(new PresetSettings(path, DirectoryName, amount), Array.Empty<string>());
            // Clears the edit flag directly as well as through the PresetApplied handler.
            _isChanged = false;
            return true;
        }

        /// <summary>
        /// Only the selected item can report changes; the task is already complete when returned.
        /// </summary>
        public Task<bool> GetIsChangedAsync() => Task.FromResult(IsSelected && _isChanged);

        public void UpdateFavorite(ref bool isFavorite, DateTime addToFavoritesDate, double favoritesOrder)
        {
            // Temporary presets are forced off, and the caller's variable is updated through ref
            // to match what was stored.
            isFavorite = isFavorite && !_isTemporary;
            if (isFavorite)
            {
                CommonSettings.Instance.AddFavoritePreset(Uuid);
            }
            else
            {
                CommonSettings.Instance.DeleteFavoritePreset(Uuid);
            }

            IsFavorite = isFavorite;
            AddToFavoritesDate = addToFavoritesDate;
            FavoritesOrder = favoritesOrder;
        }

        public void UpdatePresetFavoriteOrder(double order) => FavoritesOrder = order;

        public void UpdateUserPresetOrder(double order) => PresetOrder = order;

        public void UpdateName(string name) => Name = name;

        public void AddUserPresetToStorage() => CommonSettings.Instance.TryAddUserPresets(new[] { Uuid });

        public void RemoveUserPresetFromStorage() => CommonSettings.Instance.DeleteUserPreset(Uuid);

        /// <summary>
        /// A preview that is no longer ready is dropped, to be rendered anew.
        /// </summary>
        public void UpdatePreview(PresetSettings presetSettings, bool isPreviewReady)
        {
            // Only the flag changes and the held preview is kept; the flag stays false while no
            // preview has been rendered.
            IsPreviewReady = isPreviewReady && _preview != null;
        }

        /// <summary>
        /// The image composer has no member that shows a preset over the open image without
        /// applying it (an applied preset is a history step), so hovering shows nothing more.
        /// </summary>
        public void ShowSinglePreview(PresetSettings presetSettings)
        {
        }

        public void StopShowSinglePreview()
        {
        }

        /// <summary>
        /// Null until GeneratePreview succeeds; the settings argument is not used.
        /// </summary>
        public IPreviewImage GetPresetPreviewImage(PresetSettings presetSettings) => _preview;

        public void GeneratePreview(IPresetPreviewGenerator presetPreviewGenerator, PresetSettings presetSettings,
            CancellationToken cancellationToken, bool isAmountChange)
        {
            // Checked on both sides of the render, so a cancelled request neither starts nor
            // stores a result.
            cancellationToken.ThrowIfCancellationRequested();
            using var image = presetPreviewGenerator.GeneratePreview(presetSettings, MaxPresetPreviewSide);
            cancellationToken.ThrowIfCancellationRequested();
            // A missing or empty image leaves the previous preview and its flag untouched.
            if (image == null || image.Size.Width <= 0 || image.Size.Height <= 0)
            {
                return;
            }

            // The buffer length is stride times height: a 300×200 image with RawStride 1200 must
            // supply 240000 bytes, tagged at 96 dpi.
            var source = BitmapSource.Create(image.Size.Width, image.Size.Height, 96, 96, PixelFormats.Bgra32, null,
                image.GetImageData(), image.RawStride * image.Size.Height, image.RawStride);
            var frame = BitmapFrame.Create(source);
            // Freezing makes the frame read-only and usable from any thread.
            frame.Freeze();

            // The new preview is stored before the old one is disposed, so the field never refers
            // to a disposed image.
            var old = _preview;
            _preview = new BitmapPreviewImage(frame, null, null);
            old?.Dispose();
            IsPreviewReady = true;
        }

        /// <summary>
        /// Unhooks from the storage so the item stops reacting to edits, then releases the preview.
        /// </summary>
        public void Dispose()
        {
            if (_composerStorage != null)
            {
                _composerStorage.PresetApplied -= OnPresetApplied;
                _composerStorage.CurrentEditChanged -= OnCurrentEditChanged;
            }

            _preview?.Dispose();
            _preview = null;
        }

        private void OnPresetApplied() => _isChanged = false;

        private void OnCurrentEditChanged() => _isChanged = true;
    }
}
