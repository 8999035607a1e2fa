/*
 * Builds a new, unshown save dialog for the given filter; the caller shows and disposes it.
 */
using System.Windows.Forms;

namespace Common.Infrastructure.Common
{
    public static class SaveFileDialogHelper
    {
        public static SaveFileDialog CreateSaveDialog(string extensionFilter)
        {
            return new SaveFileDialog
            {
                AddExtension = true,
                Filter = extensionFilter,
                InitialDirectory = string.Empty,
                FileName = string.Empty
            };
        }
    }
}
