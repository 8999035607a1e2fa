using SmugMug.NET;

namespace Common.TabMenu.DataModels
{
    /// <summary>
    /// An album of the signed-in SmugMug user, as the upload form lists it.
    /// </summary>
    public class SmugMugAlbum
    {
        public SmugMugAlbum(Album album)
        {
            Album = album;
        }

        public Album Album { get; }

        public string Name => Album.Name;
    }
}
