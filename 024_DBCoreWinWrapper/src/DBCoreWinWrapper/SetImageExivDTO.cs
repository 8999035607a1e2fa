namespace DBCoreWinWrapper
{
    /// <summary>
    /// The EXIF attributes to write for one image into the catalogue.
    /// </summary>
    public class SetImageExivDTO
    {
        public SetImageExivDTO(IDBImageWrapper image, DBExivImgAttribWrapper exivAttributes)
        {
            Image = image;
            ExivAttributes = exivAttributes;
        }

        public IDBImageWrapper Image { get; }

        public DBExivImgAttribWrapper ExivAttributes { get; }
    }
}
