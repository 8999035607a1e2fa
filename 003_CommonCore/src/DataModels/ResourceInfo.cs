namespace Common.Core.DataModels
{
    /// <summary>
    /// A resource file the user can pick (a texture, overlay, signature ...): its path, its name
    /// and the category it is listed under.
    /// </summary>
    public class ResourceInfo
    {
        public string FilePath { get; }

        public string Name { get; }

        public string Category { get; }

        public ResourceInfo(string filePath, string name, string category)
        {
            FilePath = filePath;
            Name = name;
            Category = category;
        }
    }
}
