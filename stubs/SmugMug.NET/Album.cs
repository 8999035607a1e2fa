// Stand-in for SmugMug.NET (not served by any registry here): an album of the signed-in user.
namespace SmugMug.NET
{
    public class Album
    {
        public string Name { get; set; }

        public string AlbumKey { get; set; }

        /// <summary>
        /// The album's address in the web API, which an upload names as its target.
        /// </summary>
        public string Uri { get; set; }
    }
}
