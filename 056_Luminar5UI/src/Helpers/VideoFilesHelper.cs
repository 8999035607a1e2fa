/*
 * Reads video metadata for the UI and handles playback failures. Thumbnails and duration come from
 * Windows shell properties. Frame size and rotation come mainly from MediaInfo, with the shell as
 * a fallback for size. Each reader logs its failures and returns a neutral value (the default
 * preview, zero duration, an empty size or a zero angle) instead of throwing. A playback error
 * shows a translated message that names the codec id when one can be read. A missing codec is
 * handled by mapping the video subtype to a package id and asking the user through a dialog.
 */
using Common.Core.Images.Base;
using Common.Core.Interfaces;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Logics.Loggers;
using Common.Localizer.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.UI.Views.Dialogs;
using MediaInfoLib;
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Windows.Media.Editing;
using Windows.Storage;
using Microsoft.WindowsAPICodePack.Shell;

namespace Luminar5.UI.Helpers
{
    public class VideoFilesHelper : IVideoFilesHelper
    {
        private readonly BitmapImage _defaultPreview;
        private readonly IPreviewImageFactory _previewImageFactory;
        private readonly IDialogCreator _dialogCreator;
        public VideoFilesHelper(IPreviewImageFactory previewImageFactory, IDialogCreator dialogCreator)
        {
            // Fallback thumbnail, loaded once from an application pack resource and shared by
            // every GetPreview call that gets no shell bitmap.
            _defaultPreview = new BitmapImage(new("pack://application:,,,/LuminarAI.UI;component/Resources/videoPreview.png"));
            _previewImageFactory = previewImageFactory;
            _dialogCreator = dialogCreator;
        }

        public IPreviewImage GetPreview(string fileName)
        {
            BitmapSource preview = null;
            try
            {
                using ShellFile shellFile = ShellFile.FromFilePath(fileName);
                if (shellFile is not null)
                {
                    // ThumbnailOnly asks the shell for an actual thumbnail rather than a file-type
                    // icon.
                    shellFile.Thumbnail.FormatOption = ShellThumbnailFormatOption.ThumbnailOnly;
                    preview = shellFile?.Thumbnail?.BitmapSource;
                }
            }
            catch (Exception ex)
            {
                Log.Warning($"Couldn't get preview for {fileName} video. {ex.Message}");
            }

            // Covers both a null bitmap from the shell and an exception caught above.
            preview ??= _defaultPreview;
            return _previewImageFactory.CreatePreview(BitmapFrame.Create(preview));
        }

        public TimeSpan GetVideoDuration(string fileName)
        {
            TimeSpan duration = TimeSpan.Zero;
            try
            {
                using ShellFile shellFile = ShellFile.FromFilePath(fileName);
                // The shell duration is in 100-nanosecond units, and the integer division drops
                // fractions, e.g. 125,000,000 becomes 12 seconds. A missing property fails on
                // Value and leaves TimeSpan.Zero.
                duration = TimeSpan.FromSeconds(shellFile.Properties.System.Media.Duration.Value.Value / 10000000UL);
            }
            catch (Exception ex)
            {
                Log.Warning($"Couldn't get duration for {fileName} video. {ex.Message}");
            }

            return duration;
        }

        public IntSize GetVideoSize(string fileName)
        {
            var videoSize = IntSize.Empty;
            if (!string.IsNullOrEmpty(fileName))
            {
                try
                {
                    var mediaInfo = new MediaInfo();
                    mediaInfo.Open(fileName);
                    string widthStr = mediaInfo.Get(StreamKind.Video, 0, "Width");
                    string heightStr = mediaInfo.Get(StreamKind.Video, 0, "Height");
                    mediaInfo.Close();

                    // Both strings must parse as integers; otherwise, for instance when MediaInfo
                    // returns non-numeric text, the shell's frame width and height are read
                    // instead.
                    if (int.TryParse(widthStr, out var width) &&
                        int.TryParse(heightStr, out var height))
                    {
                        videoSize = new IntSize(width, height);
                    }
                    else
                    {
                        using ShellFile shellFile = ShellFile.FromFilePath(fileName);
                        height = (int)shellFile.Properties.System.Video.FrameHeight.Value.Value;
                        width = (int)shellFile.Properties.System.Video.FrameWidth.Value.Value;
                        videoSize = new IntSize(width, height);
                    }
                }
                catch (Exception ex)
                {
                    // A failure in either source leaves IntSize.Empty.
                    Log.Warning($"Couldn't get size for {fileName} video. {ex.Message}");
                }
            }

            return videoSize;
        }

        public void HandleVideoPlaybackError(string videoFilePath)
        {
            // A null path shows no dialog at all.
            if (videoFilePath is {})
            {
                // Get codec info just for informative purposes
                var codecId = string.Empty;
                try
                {
                    var mediaInfo = new MediaInfo();
                    mediaInfo.Open(videoFilePath);
                    codecId = mediaInfo.Get(StreamKind.Video, 0, "CodecID");
                    mediaInfo.Close();
                }
                catch (Exception ex)
                {
                    // A failed codec lookup only drops the codec name from the message; it goes to
                    // the console, not to Log.
                    Console.WriteLine($"Couldn't get codec for {videoFilePath} video. {ex.Message}");
                }

                // For example, codec id "hvc1" puts " (hvc1)" into the {0} slot; an empty id
                // leaves the sentence without parentheses.
                var codecName = string.IsNullOrEmpty(codecId) ? string.Empty : $" ({codecId})";
                var errorTitle = TranslatorExtension.Translate("Unable to play video");
                var errorText = string.Format(TranslatorExtension.Translate("Looks like the video player doesn’t support the codec that was used to compress the file{0}. Install the file and try again."), codecName);
                _dialogCreator.MessageBox.ShowError(errorTitle, errorText);
            }
        }

        public async Task<bool> HandleMissingVideoCodecAsync(string videoFilePath)
        {
            if (videoFilePath is {})
            {
                var missingCodecPackId = await TryGetCodecPackId(videoFilePath);
                // True only when the subtype maps to a known package and the dialog then returns
                // true; an unknown subtype shows no dialog.
                if (!string.IsNullOrEmpty(missingCodecPackId) && DownloadCodecPack(missingCodecPackId))
                {
                    return true;
                }
            }

            return false;
        }

        private async Task<string> TryGetCodecPackId(string filePath)
        {
            try
            {
                var storageFile = await StorageFile.GetFileFromPathAsync(filePath);
                // Any failure while opening the file or reading its encoding properties ends in
                // the catch and returns null.
                var mediaClip = await MediaClip.CreateFromFileAsync(storageFile);

                // The subtype is upper-cased so matching ignores case; a null or unrecognised
                // subtype maps to null, meaning no package is offered.
                var codecPackId = mediaClip.GetVideoEncodingProperties().Subtype?.ToUpper() switch
                {
                    "MPEG1" or "MPEG2" => "9N95Q1ZZPMH4",
                    "HEVC" => "9NMZLZ57R3T7",
                    "AV1" or "{31305641-0000-0010-8000-00AA00389B71}" => "9MVZQVXJBQ9V",
                    "VP9" => "9N4D0MSMP0PT",
                    _ => null,
                };
                return codecPackId;
            }
            catch
            {
                return null;
            }
        }

        private bool DownloadCodecPack(string packageId)
        {
            var dialog = new VideoCodecPackInfoDialog(packageId);
            var result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool, and only an explicit true counts as success.
            return result.HasValue && result.Value;
        }

        public int GetRotateAngle(string videoFilePath)
        {
            int angle = 0;
            if (!string.IsNullOrEmpty(videoFilePath))
            {
                try
                {
                    var mediaInfo = new MediaInfo();
                    mediaInfo.Open(videoFilePath);
                    var rotationString = mediaInfo.Get(StreamKind.Video, 0, "Rotation");
                    mediaInfo.Close();                    

                    // Parsed with the invariant culture so "90.000" reads the same under any
                    // locale; only multiples of 90 are kept, e.g. 270 stays 270, -90 passes, and
                    // 45 gives 0.
                    if (double.TryParse(rotationString, NumberStyles.Any, CultureInfo.InvariantCulture, out double rotateParam)
                        && rotateParam % 90 == 0)
                    {
                        angle = (int)rotateParam;
                    }
                }
                catch (Exception ex)
                {
                    Log.Warning($"Couldn't get rotation for {videoFilePath} video. {ex.Message}");
                }
            }

            return angle;
        }
    }
}
