namespace Common.Files.Print
{
    /// <summary>
    /// The printer media type remembered for one ICC profile.
    /// </summary>
    public class PrintProfileMediaTypeSettings
    {
        public string ProfilePath { get; }

        public int MediaType { get; }

        public string MediaTypeName { get; }

        public PrintProfileMediaTypeSettings(string profilePath, int mediaType, string mediaTypeName)
        {
            ProfilePath = profilePath;
            MediaType = mediaType;
            MediaTypeName = mediaTypeName;
        }
    }
}
