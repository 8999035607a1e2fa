using System.Collections.Generic;
using System.IO;

namespace Common.Core.DataModels
{
    /// <summary>
    /// A resource file the user can pick (a texture, overlay, signature ...): its path, its name
    /// and the category it is listed under, and where it comes from (the marketplace's promotion,
    /// a purchase, a membership).
    /// </summary>
    public class ResourceInfo
    {
        public string FilePath { get; }

        public string Name { get; }

        public string Category { get; }

        /// <summary>
        /// Shown to promote a marketplace pack that is not installed.
        /// </summary>
        public bool IsPromo { get; set; }

        public bool IsPurchased { get; set; }

        public bool IsXMembership { get; set; }

        /// <summary>
        /// The marketplace's id of the pack the resource belongs to.
        /// </summary>
        public string Identifier { get; set; }

        public string MarketplaceProductId { get; set; }

        public string PurchaseLink { get; set; }

        /// <summary>
        /// The scene tags that describe the resource, most telling first.
        /// </summary>
        public IReadOnlyList<string> Tags { get; set; } = new List<string>();

        /// <summary>
        /// The resource's file is there.
        /// </summary>
        public bool IsValid => !string.IsNullOrEmpty(FilePath) && File.Exists(FilePath);

        public ResourceInfo(string filePath, string name, string category)
        {
            FilePath = filePath;
            Name = name;
            Category = category;
        }

        /// <summary>
        /// The name is the file's name without its extension.
        /// </summary>
        public ResourceInfo(string filePath, string category = null)
            : this(filePath, Path.GetFileNameWithoutExtension(filePath), category)
        {
        }
    }
}
