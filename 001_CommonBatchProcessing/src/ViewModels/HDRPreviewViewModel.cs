using System;
using System.Drawing;
using System.IO;
using MiplWrapper;

namespace Common.BatchProcessing.ViewModels
{
    /// <summary>
    /// A shot of an exposure bracket, with what BracketModel compares: pixel size, file type,
    /// shooting data and time.
    /// </summary>
    public class HDRPreviewViewModel : PreviewViewModel
    {
        public HDRPreviewViewModel(string fileName) : base(fileName)
        {
            FileInfo = new FileInfo(fileName);
        }

        public FileInfo FileInfo { get; }

        public Size Size { get; set; }

        public BatchExifData ExifData { get; set; }

        public DateTime Timestamp { get; set; }
    }
}
