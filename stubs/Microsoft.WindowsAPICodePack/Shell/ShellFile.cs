// Stand-in for the Windows API code pack's shell file: the Windows shell, which reads a file's
// thumbnail and media properties through its property handlers, is not here. A file that exists
// opens; its thumbnail can't be made (the read throws, as the shell does when a file has none) and
// its properties hold no value.
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public enum ShellThumbnailFormatOption
    {
        Default,
        ThumbnailOnly,
        IconOnly
    }

    public class ShellFile : IDisposable
    {
        private ShellFile(string path)
        {
            Path = path;
            Thumbnail = new ShellThumbnail(path);
            Properties = new ShellProperties();
        }

        public string Path { get; }

        public ShellThumbnail Thumbnail { get; }

        public ShellProperties Properties { get; }

        public static ShellFile FromFilePath(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The file was not found.", path);
            }

            return new ShellFile(path);
        }

        public void Dispose()
        {
        }
    }

    public class ShellThumbnail
    {
        private readonly string _path;

        internal ShellThumbnail(string path)
        {
            _path = path;
        }

        public ShellThumbnailFormatOption FormatOption { get; set; }

        public BitmapSource BitmapSource => throw new InvalidOperationException($"No thumbnail handler for {_path}.");
    }

    public class ShellProperty<T>
    {
        public T Value { get; set; }
    }

    public class ShellProperties
    {
        public PropertySystem System { get; } = new PropertySystem();

        public class PropertySystem
        {
            public PropertySystemMedia Media { get; } = new PropertySystemMedia();

            public PropertySystemVideo Video { get; } = new PropertySystemVideo();
        }

        public class PropertySystemMedia
        {
            public ShellProperty<ulong?> Duration { get; } = new ShellProperty<ulong?>();
        }

        public class PropertySystemVideo
        {
            public ShellProperty<uint?> FrameHeight { get; } = new ShellProperty<uint?>();

            public ShellProperty<uint?> FrameWidth { get; } = new ShellProperty<uint?>();
        }
    }
}
