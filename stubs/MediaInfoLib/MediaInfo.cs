// Stand-in for MediaInfo's .NET binding. Its native library, which parses the streams of a media
// file, is not here: a file opens when it exists, and every stream field reads empty, as MediaInfo
// answers for a field or stream the file does not have.
using System.IO;

namespace MediaInfoLib
{
    public enum StreamKind
    {
        General,
        Video,
        Audio,
        Text,
        Other,
        Image,
        Menu
    }

    public class MediaInfo
    {
        private string _fileName;

        public int Open(string fileName)
        {
            _fileName = File.Exists(fileName) ? fileName : null;
            return _fileName == null ? 0 : 1;
        }

        public string Get(StreamKind streamKind, int streamNumber, string parameter)
        {
            return string.Empty;
        }

        public void Close()
        {
            _fileName = null;
        }
    }
}
