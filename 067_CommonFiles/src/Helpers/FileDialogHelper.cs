using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Common.Files.Helpers
{
    /// <summary>
    /// Pickers for the files the editor imports, such as images and look packs. Each starts with an
    /// empty directory and file name and asks for files that exist.
    /// </summary>
    public static class FileDialogHelper
    {
        /// <summary>
        /// A picker for one look pack with the given extension, such as ".mplumpack".
        /// </summary>
        public static OpenFileDialog CreateGroupPresetOpenFileDialog(string packExtension)
        {
            return CreateOpenFileDialog(GetMultiExtensionsFilter(string.Empty, new[] { packExtension }), false);
        }

        /// <summary>
        /// A picker for one image, or one texture, of the types the editor opens.
        /// </summary>
        public static OpenFileDialog CreateOpenFileDialog(bool isTexture = false)
        {
            return CreateOpenFileDialog(ImageFileTypes.GetExtensionFilterForOpenFileDialog(isTexture), false);
        }

        public static OpenFileDialog CreateMultiOpenFileDialog(string extensionFilter)
        {
            return CreateOpenFileDialog(extensionFilter, true);
        }

        /// <summary>
        /// One filter entry for all the extensions: "Packs", [".a", ".b"] gives "Packs|*.a;*.b".
        /// </summary>
        public static string GetMultiExtensionsFilter(string filterName, IEnumerable<string> extensions)
        {
            return filterName + "|" + string.Join(";", extensions.Select(extension => "*" + extension));
        }

        private static OpenFileDialog CreateOpenFileDialog(string filter, bool multiselect)
        {
            return new OpenFileDialog
            {
                AddExtension = true,
                Filter = filter,
                InitialDirectory = string.Empty,
                FileName = string.Empty,
                CheckFileExists = true,
                Multiselect = multiselect
            };
        }
    }
}
