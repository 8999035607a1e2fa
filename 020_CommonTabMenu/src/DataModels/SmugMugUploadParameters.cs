namespace Common.TabMenu.DataModels
{
    /// <summary>
    /// What the upload form sends with the image: its title, caption, keywords and target album.
    /// </summary>
    public class SmugMugUploadParameters
    {
        public string ImageTitle { get; set; }

        public string ImageCaption { get; set; }

        public string ImageKeywords { get; set; }

        public SmugMugAlbum SmugMugAlbum { get; set; }
    }
}
