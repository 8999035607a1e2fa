/*
 * Builds the batch's image list from the files already in BatchData and from the files the user
 * picks, and requests a thumbnail for each one. In bracket mode each file is read for its size,
 * EXIF and capture time and offered to BracketModel, which may refuse it. Otherwise the file is
 * simply appended. BatchData.Files is overwritten from the list only when the user moves on to
 * settings, and that step is allowed only while the list is non-empty.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Common.BatchProcessing.DataModels;
using Common.BatchProcessing.Enums;
using Common.BatchProcessing.Models;
using Common.BatchProcessing.ViewModels.Base;
using Common.Core.Containers;
using Common.Files.Helpers;
using Microsoft.Win32;
using Prism.Commands;

namespace Common.BatchProcessing.ViewModels
{
    /// <summary>
    /// The first page: the images of the batch, shown with their thumbnails. For brackets every
    /// image is added through BracketModel, which keeps only the shots of one bracket.
    /// </summary>
    public class LoadImagesViewModel : BatchBaseViewModel
    {
        private const int PreviewWidth = 160;

        private readonly PreviewModel _previewModel = new PreviewModel();
        private readonly BracketModel _bracketModel = new BracketModel();
        private BatchData _data;

        public LoadImagesViewModel(BatchData data)
        {
            Width = 700;
            Height = 437;
            AddImagesCommand = new DelegateCommand(AddImages);
            RemoveImageCommand = new DelegateCommand<PreviewViewModel>(preview => Images.Remove(preview));
            // CanExecute is re-read only when CanExecuteChanged is raised, so every change to
            // Images raises it, including the Clear when bracket mode switches.
            NavigateToSettingsCommand = new DelegateCommand(NavigateToSettings, () => Images.Any());
            Images.CollectionChanged += (sender, args) => NavigateToSettingsCommand.RaiseCanExecuteChanged();
            OnNavigateTo(data);
        }

        public ObservableCollection<PreviewViewModel> Images { get; } = new ObservableCollection<PreviewViewModel>();

        /// <summary>
        /// Switching between single images and brackets starts the list again.
        /// </summary>
        public bool IsBracketed
        {
            get => _data.BracketSettings.IsBracketed;
            set
            {
                _data.BracketSettings.IsBracketed = value;
                // The list is rebuilt under the new mode's rules. data.Files keeps its old
                // contents until NavigateToSettings overwrites it.
                Images.Clear();
                RaisePropertyChanged();
            }
        }

        public DelegateCommand AddImagesCommand { get; }

        public DelegateCommand<PreviewViewModel> RemoveImageCommand { get; }

        public DelegateCommand NavigateToSettingsCommand { get; }

        public override bool IsRawDevelopApply => AppStorages.AppSettings.IsRawDevelopApplyInLoadImage;

        public override void OnNavigateTo(BatchData data)
        {
            _data = data;
            Images.Clear();
            foreach (var file in data.Files)
            {
                AddImage(file);
            }

            // IsBracketed reads through _data, which may just have been replaced, so the bindings
            // must read it again.
            RaisePropertyChanged(nameof(IsBracketed));
        }

        public override void OnClose()
        {
        }

        private void AddImages()
        {
            var dialog = new OpenFileDialog { Multiselect = true };
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            // Files whose names ImageFileTypes rejects are dropped without notice.
            foreach (var file in dialog.FileNames.Where(ImageFileTypes.CheckFileName))
            {
                AddImage(file);
            }
        }

        /// <summary>
        /// A file already listed is not added again.
        /// </summary>
        private void AddImage(string file)
        {
            if (Images.Any(image => string.Equals(image.FileName, file, StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }

            PreviewViewModel preview;
            if (_data.BracketSettings.IsBracketed)
            {
                var exif = _previewModel.ReadExifData(file);
                // Capture time prefers EXIF DateTimeOriginal, then the EXIF Timestamp, then the
                // file's last write time when EXIF is missing or both values are null.
                var shot = new HDRPreviewViewModel(file)
                {
                    Size = _previewModel.GetOriginalSize(file),
                    ExifData = exif,
                    Timestamp = exif?.DateTimeOriginal ?? exif?.Timestamp ?? File.GetLastWriteTime(file)
                };
                // Unlike the single-image branch, this branch does not add to Images itself; the
                // collection is handed to BracketModel. A false result returns before any
                // thumbnail is requested.
                if (!_bracketModel.Add(Images, shot))
                {
                    return;
                }

                preview = shot;
            }
            else
            {
                preview = new PreviewViewModel(file);
                Images.Add(preview);
            }

            // Progress posts its callback to the context captured when it is created, here the UI
            // thread, so the bound preview is updated there.
            _previewModel.GetPreviewImage(file, PreviewWidth, new Progress<PreviewData>(data =>
            {
                preview.Image = data.Image;
                preview.IsRaw = data.IsRaw;
            }));
        }

        private void NavigateToSettings()
        {
            // Images removed or refused on this page leave the batch only at this point.
            _data.Files = Images.Select(image => image.FileName).ToList();
            NavgateTo?.Invoke(BatchNavigationEnum.Settings, _data);
        }
    }
}
